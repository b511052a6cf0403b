using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using log4net;
using Interop.Services.Deals.Models;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model
{
    /// <summary>
    /// Looks up counterparty and activity-code details through FReuqests and classifies
    /// counterparties by those details and by payment direction.
    /// </summary>
    public class BankStatementService
    {
        public ILog _log = LogManager.GetLogger(typeof(BankStatementService));
        private readonly FReuqests _request;
        //Коды банков
        private string[] BankOKVED = new string[] { "64.19", //	Денежное посредничество прочее
                                                    "64.99", //	Предоставление финансовых услуг прочих, кроме страхования и пенсионного обеспечения, не включенных в другие группировки, И предоставл 
                                                    "66.12", //	Брокерская деятельность по ценным бумагам и товарным контрактам
                                                    "66.19"};//	Деятельность вспомогательная в сфере финансового посредничества, не включенная в другие группировки, и по ценным бумагам, не включенная в другие группировки

        public BankStatementService()
        {
            _request = new FReuqests();
        } 

        /// <summary>
        /// Parsing contents request
        /// </summary>
        /// <param name="INN"></param>
        /// <returns></returns>
        public CompanyRequestParams GetContragentInfo(string INN)
        {
            var result = new CompanyRequestParams();
            try
            {
                // If the request or the deserialization fails, this returns an empty
                // CompanyRequestParams rather than null, so callers see blank fields.
                var requsetCompany = _request.GetRequestByType("company", INN);
                var deserializer = new JavaScriptSerializer();
                result = deserializer.Deserialize<CompanyRequestParams>(requsetCompany);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка десериализации информации о компании {0}:{1}", INN, ex.Message);
                return new CompanyRequestParams();
            }
            return result;            
        }
        /// <summary>
        /// Определяем, относится ли контрагент к кредитной организации
        /// </summary>
        /// <param name="OKVED"></param>
        /// <returns></returns>
        public bool ContragentIsBank(string OKVED)
        {
            return BankOKVED.Contains(OKVED?.Trim());
        }
        /// <summary>
        /// Определяем, является ли контрагент поставщиком для эмитента
        /// </summary>
        /// <param name="Исполнения"></param>
        /// <returns></returns>
        public bool ContragentIsProvider(List<Исполнение> Исполнения)
        {
            if (Исполнения?.Count > 0)
            {
                return (Исполнения.Where(item => item.Приходящие == false).Count() > 0);
            }
            return false;
        }
        /// <summary>
        /// Определяем, является ли контрагенти потребителем
        /// </summary>
        /// <param name="Исполнения"></param>
        /// <returns></returns>
        public bool ContragentIsConsumer(List<Исполнение> Исполнения)
        {
            if (Исполнения?.Count > 0)
            {
                return (Исполнения.Where(item => item.Приходящие == true).Count() > 0);
            }
            return false;
        }

        /// <summary>
        /// Returns the description of the first entry in the result, or an empty string on any
        /// error, including a null code or an empty list.
        /// </summary>
        public string GetOkvedDescription(string okved)
        {
            try
            {
                var requsetOkved = _request.GetRequestByType("okveds", okved.Trim());
                var deserializer = new JavaScriptSerializer();
                var resultOkved = deserializer.Deserialize<List<OkvedRequestParams>>(requsetOkved);
                return resultOkved[0].Description;
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка десериализации информации об ОКВЭД {0}:{1}", okved, ex.Message);
                return string.Empty;
            }
        }
    }
}
