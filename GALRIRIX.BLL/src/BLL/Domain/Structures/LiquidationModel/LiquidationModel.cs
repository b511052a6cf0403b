using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GALRIRIX.BLL.Domain.Structures.LiquidationModel
{
    /// <summary>
    /// This is the liquidation check response. status is a string here, unlike the bool in
    /// AffiliationModel.
    /// </summary>
    public class LiquidationModel: IUsedForCounterpartyAnalysisResponse
    {
        public string status { get; set; }

        public string date { get; set; }

        public List<Data> data { get; set; }
    }

    /// <summary>
    /// This is a separate type from AffiliationModel.Data. It adds status date, state code,
    /// founders and four lists of court and registry records. Any of the lists may be null or empty
    /// when the response has no such records.
    /// </summary>
    public class Data
    {
        public string inn { get; set; }

        public string ogrn { get; set; }

        public LegalAddress legalAddress { get; set; }

        public LegalName legalName { get; set; }

        public string statusString { get; set; }

        public string statusShort { get; set; }

        /// <summary>
        /// The date is kept as text, so ordering it or comparing it with other dates requires
        /// parsing.
        /// </summary>
        public string statusDate { get; set; }

        public string state_code { get; set; }

        public List<string> founders { get; set; }

        public List<Bankruptcy> bankruptcy { get; set; }

        public List<Disqualified> disqualified { get; set; }

        public List<Arbitration> arbitration { get; set; }

        public List<Liquidation> liquidation { get; set; }
    }

    /// <summary>
    /// Сведения о реквзиты юридического лица  
    /// </summary>
    public class LegalName
    {
        public string full { get; set; }

       /// <summary>
       /// The wire name is "short", which is a C# keyword, so the property uses another name and
       /// maps it back.
       /// </summary>
       [DataMember(Name="short")]
        public string shortForm { get; set; }

        public string grn { get; set; }

        public string grnEdit { get; set; }
    }

    /// <summary>
    /// Банкротство. Сведения собраны ФИБУ.
    /// </summary>
    public class Bankruptcy
    {
        /// <summary>
        /// The date arrives as text and is not validated here.
        /// </summary>
        public string dateString { get; set; }

        /// <summary>
        /// Вид дела о банкротстве 
        /// </summary>
        public string caseType { get; set; }

        public string number { get; set; }

        /// <summary>
        /// Банкротство. Номер судебного дела 
        /// </summary>
        public string courtNumber { get; set; }

        /// <summary>
        /// Наименование арбитражного суда, вынесшего определение о введении процедуры банкротства 
        /// </summary>
        public string courtName { get; set; }

        public string status { get; set; }

        public string publishDate { get; set; }

        /// <summary>
        /// URL страницы ЕФРСБ с сообщением 
        /// </summary>
        public string msgUrl { get; set; }
    }

    /// <summary>
    /// Сведения о дисквалифицированных лицах. Сведения собраны ФБИ.
    /// </summary>
    public class Disqualified
    {
        /// <summary>
        /// Резолютивная часть. Когда вынесено решение о введении процедуры 
        /// </summary>
        public string resolutionDate { get; set; }

        /// <summary>
        /// Резолютивная часть. Номер дела по существу принятого судебного решения 
        /// </summary>
        public string courtNum { get; set; }

        /// <summary>
        /// Резолютивная часть. Наименование арбитражного суда 
        /// </summary>
        public string courtName { get; set; }

        /// <summary>
        /// The disqualification term is kept as received text.
        /// </summary>
        public string term { get; set; }

        public string reason { get; set; }

        /// <summary>
        /// Резолютивная часть. Дата вступления решения о дисквалификации в силу 
        /// </summary>
        public string effectiveDate { get; set; }

        public string publishDate { get; set; }
    }

    /// <summary>
    /// Судебные решения о признании субъекта экономической деятельности несостоятельным(банкротом). Сведения собраны ФИБУ.
    /// </summary>
    public class Arbitration
    {
        /// <summary>
        /// Case type is spelled CaseType here, while Bankruptcy and Liquidation use caseType. Code
        /// that copies fields between these classes must match each name separately.
        /// </summary>
        public string dateString { get; set; }

        /// <summary>
        /// Вид деятельности несостоятельного лица 
        /// </summary>
        public string CaseType { get; set; }

        public string number { get; set; }

        /// <summary>
        /// Номер дела по существу принятого судебного решения
        /// </summary>
        public string courtNumber { get; set; }

        /// <summary>
        /// Наименование арбитражного суда, принявшего решение о введении процедуры банкротства 
        /// </summary>
        public string courtName { get; set; }

        public string status { get; set; }

        public string publishDate { get; set; }

        /// <summary>
        /// URL страницы ЕФРСБ с сообщением 
        /// </summary>
        public string msgUrl { get; set; }
    }

    /// <summary>
    /// Сведения о ликвидации. Сведения собраны ФИБУ.
    /// </summary>
    public class Liquidation
    {
        /// <summary>
        /// The date arrives as text and is not validated here.
        /// </summary>
        public string dateString { get; set; }

        /// <summary>
        /// Вид деятельности несостоятельного лица 
        /// </summary>
        public string caseType { get; set; }

        public string number { get; set; }

        /// <summary>
        /// Номер дела по существу принятого судебного решения 
        /// </summary>
        public string courtNumber { get; set; }

        /// <summary>
        /// Наименование арбитражного суда, принявшего решение о введении процедуры банкротства 
        /// </summary>
        public string courtName { get; set; }

        public string status { get; set; }

        public string publishDate { get; set; }

        /// <summary>
        /// URL страницы ЕФРСБ с сообщением о выполнении мероприятий конкурсного производства 
        /// </summary>
        public string msgUrl { get; set; }
    }
}
