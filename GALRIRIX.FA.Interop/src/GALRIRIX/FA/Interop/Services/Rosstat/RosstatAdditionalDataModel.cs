/*
 * Holds an OKVED and an OKPO code, both set together by the constructor.
 */
namespace GALRIRIX.FA.Interop.Services.Rosstat
{
    public class RosstatAdditionalDataModel
    {
        public string OKVED{ get; set; }
        public string OKPO { get; set; }

        public RosstatAdditionalDataModel(string okved, string okpo)
        {
            OKVED = okved;
            OKPO = okpo;
        }
    }
}
