/*
 * Defines the company information response, with a status string, a date and a data member. It
 * also defines an Items class that holds one company's identifiers, names, addresses, registration
 * date, activity codes and liquidation fields, all as strings.
 */
namespace GALRIRIX.BLL.Domain.Structures.CompanyInfoModel
{
    public class CompanyInfoModel : IUsedForCounterpartyAnalysisResponse
    {
        public string status { get; set; }

        public string date { get; set; }

        public Data data { get; set; }
    }

    public class Items
    {
        public string id { get; set; }

        public string ogrn { get; set; }

        public string title { get; set; }

        public string stitle { get; set; }

        public string inn { get; set; }

        public string kpp { get; set; }

        public string fio { get; set; }

        public string addressf { get; set; }

        public string address { get; set; }

        public string city { get; set; }

        public string region { get; set; }

        public string date_reg { get; set; }

        public string okved { get; set; }

        public string okopf { get; set; }

        public string status { get; set; }

        /// <summary>
        /// A string here, whereas item in AnalysisCounterpartysModel stores liquidated as int.
        /// </summary>
        public string liquidated { get; set; }

        public string liquidation_date { get; set; }
    }
}
