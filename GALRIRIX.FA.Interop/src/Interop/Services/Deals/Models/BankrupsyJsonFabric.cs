/*
 * Builds the JSON report model for a bankruptcy analysis from a financial analysis, its variables
 * and its periods, and keeps it in the analysis's BankrupsyJson, saved through
 * FinAnalizFacade.Merge. ImportDeals is the main path. It takes the stored JSON, or a freshly
 * built one when none is stored, and appends imported deals. It then hands the result to
 * SetReportToDb, which drops incomplete deals, saves and lets ImportDeals raise a notification.
 * TransformModel rebuilds the data fields from current analysis data but keeps stored conclusions
 * and deals. ReportArgs must hold the analysis, variables and periods before any method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Deals;
using GALRIRIX.FA.Interop.Services.Deals.Helpers;
using Interop.Services.Deals.ReportGenerator;
using GALRIRIX.ReportGeneration.Utils;

namespace Interop.Services.Deals.Models
{
    /// <summary>
    /// Класс для сбора и хранения информации для генерации отчета банкротства 
    /// </summary>
    public class BankrupsyReportArgs
    {
        /// <summary>
        /// Source of the debtor, dates, step and unit, and the holder of the BankrupsyJson that is
        /// read and written.
        /// </summary>
        public CFinAnalysis CFinAnalysis { get; set; }
        /// <summary>
        /// Periods used for the per-period ratios and the debt sum; they are passed separately from
        /// the analysis.
        /// </summary>
        public IList<CPeriod> Periods { get; set; }
        /// <summary>
        /// Supplies the manager, court, SRO, case and conclusion fields.
        /// </summary>
        public GALRIRIX.BLL.FinAnalysisVariables FaFinAnalysisVariables { get; set; }
        public BankrupsyReportArgs(CFinAnalysis cFinAnalysis, GALRIRIX.BLL.FinAnalysisVariables faFinAnalysisVariables, IList<CPeriod> periods)
        {
            CFinAnalysis = cFinAnalysis;
            FaFinAnalysisVariables = faFinAnalysisVariables;
            Periods = periods;
        }
    }

    public class BankrupsyJsonFabric  
    {
        private string _reportContent;
        public ILog _log = LogManager.GetLogger(typeof(BankrupsyJsonFabric));
        public string ReportContent { get; set; }

        public event DealsHasSucussfullImportedToDataBase DealsHasSuccessfullImportedToDataBase;
        public BankrupsyReportArgs ReportArgs { get; set; }
      
        public BankrupsyJsonFabric(BankrupsyReportArgs reportArgs)
        {
            ReportArgs = reportArgs;
        }

        /// <summary>
        /// Если пустая строка, то формирует класс модели и записывает дальше в бд
        /// </summary>
        public bool IsBankrupsyDataAreEmpty
        {
            // True for a null or empty stored JSON; ImportDeals and TransformModel both branch on
            // it.
            get { return String.IsNullOrEmpty(ReportArgs.CFinAnalysis.BankrupsyJson); }
        }

        /// <summary>
        /// Empty input returns before anything is built or saved. Otherwise the input must be a
        /// JSON array of deals. They are appended after any deals already stored, with no duplicate
        /// check, so importing the same list twice stores it twice.
        /// </summary>
        public void ImportDeals(string importedDeals)
        {
            if (String.IsNullOrEmpty(importedDeals))
                return;
            var serializer = new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue();

            // When nothing is stored, TransformModel returns the plain FillModel output, so the
            // model starts with default conclusions and no deals.
            string json = IsBankrupsyDataAreEmpty ? TransformModel() : ReportArgs.CFinAnalysis.BankrupsyJson;

            // модель отчета
            var model = serializer.Deserialize<BankrupsyModel>(json);

            // импортируемые сделки
            var imports = string.IsNullOrEmpty(importedDeals)
                ? new List<Сделки>()
                : serializer.Deserialize<List<Сделки>>(importedDeals); 

            // A model built by FillModel has no deal list, so one is created before appending.
            if (model.Сделки == null)
                model.Сделки = new List<Сделки>();

            model.Сделки.AddRange(imports);

            string report = serializer.Serialize(model);

            SetReportToDb(report);

            // The save above has already happened; only the notification is skipped when nobody
            // subscribed.
            if (DealsHasSuccessfullImportedToDataBase == null)
                return;
            var message = string.Format("Количество импортированных в базу сделок: {0}", imports.Count);

            // The sender is the type object, not this instance. The count covers all imported
            // deals, taken before SetReportToDb filtered out incomplete ones.
            DealsHasSuccessfullImportedToDataBase(typeof(BankrupsyJsonFabric), new DealsHasSucussfullImportedEventArgs(message));

           
        }

      
        /// <summary>
        /// Необходимо забрать сделки, для использования при анализе. 
        /// </summary>
        /// <returns></returns>
        public static string GetDealsJsonFromBankrupsyJson(string bankrupsyJson)
        {
            // Empty input gives an empty string. Otherwise the deals array is serialized on its
            // own, which gives the text null when the stored model has no deal list.
            if (String.IsNullOrEmpty(bankrupsyJson))
                return string.Empty;
            var serializer = new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue();
            var model = serializer.Deserialize<BankrupsyModel>(bankrupsyJson);
            return serializer.Serialize(model.Сделки);
        }

        /// <summary>
        /// Метод вернет json без информации о сделках (по всем другим полям нужно дополнить)
        /// Если же в базе данных есть информация о сделках, то эту информацию нужно будет дополнить
        /// и поставить в результирующий json.
        /// </summary>
        public string TransformModel()
        {
            // The fresh model is always built, even when stored parts then replace some of its
            // fields.
            string model = FillModel();
            if (IsBankrupsyDataAreEmpty)//нет данных по  Признаки фиктивности(Предбанкротсва), Сделки
                return model;

            string bankrupsyjson = GetBankrpupsyData();

            // Заполняет модель данными по признакам фиктивности(Предбанкротсва) и Сделок.
            var serializer = new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue();
            var bankrupsyObject = serializer.Deserialize<BankrupsyModel>(bankrupsyjson);

            var modelObject = serializer.Deserialize<BankrupsyModel>(model);

            // Only the two conclusions and the deals come from the stored JSON. The debtor, court,
            // periods, debt and other fields come from current data, so edits to them in the
            // stored JSON are overwritten.
            if (modelObject != null && bankrupsyObject != null)
            {
                modelObject.ПризнакиПред = bankrupsyObject.ПризнакиПред;
                modelObject.ПризнакиФикт = bankrupsyObject.ПризнакиФикт;
                modelObject.Сделки = bankrupsyObject.Сделки; 
            }
            model = serializer.Serialize(modelObject);
            return model;
        }

        public string FillModel()
        {
            // highlightReplacement starts false and both conclusions start at key -1 with a
            // not-yet-made text; the step and the unit are stored as the text of their values.
            var bankrupsyModel = new BankrupsyModel()
            {
                highlightReplacement = false,
                АУ = FillAmaData(),
                СРО = FillSroData(),
                Суд = FillCourtData(),
                CоставлениеЗаключения = FillConclusionsData(),
                ДелоОБанкротстве = FillCaselData(),
                Должник = FillDebtporData(),
                ПериодИсследования = FillObservationPeriodData(),
                РазмерЕдиничногоПериода = ReportArgs.CFinAnalysis.Step.ToString(),
                ЕдиничныйПериод = FillSinglePeriodData(),
                ПризнакиПред = FillPredConclusions(),
                ПризнакиФикт = FillFictConclusions(),
                Задолженность = FillDebtorDebt(),
                Unit = ReportArgs.CFinAnalysis.FactorUnit.ToString()
            };
            var serializer = new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue();
            return serializer.Serialize(bankrupsyModel);
        }

        private decimal FillDebtorDebt()
        {
            // Adds the value of factor code 1700 over all periods, and a period without that code
            // adds nothing. For example, values 100, none and 50 give 150.
            decimal sum = 0;
            foreach (var p in ReportArgs.Periods)
            {
                CFactorValue kzb;
                p.FactorValues.TryGetValue((FCode)1700, out kzb);
                if (kzb != null)
                    sum += kzb.Value;
            }
            return sum;
               
        }

        /// <summary>
        /// Default conclusion with key -1, kept until TransformModel copies in a stored one.
        /// </summary>
        private static ПризнакиПред FillPredConclusions()
        {
            return new ПризнакиПред()
            {
                key = -1,
                val = "Вывод по преднамеренному банкротству не сделан"
            };
        }

        /// <summary>
        /// Same default shape as FillPredConclusions, key -1.
        /// </summary>
        private ПризнакиФикт FillFictConclusions()
        {
            return new ПризнакиФикт()
                {
                    key = -1,
                    val = "Вывод по фиктивному банкротству не сделан"
                };
        }

        /// <summary>
        /// Reads the stored JSON as is.
        /// </summary>
        string GetBankrpupsyData()
        {
            return ReportArgs.CFinAnalysis.BankrupsyJson;
        }

        /// <summary>
        /// Only sets the property in memory; SetReportToDb is the path that also merges to the
        /// database.
        /// </summary>
        public void SetBankrpupsyData(string json)
        {
            ReportArgs.CFinAnalysis.BankrupsyJson = json;
        }


      /// <summary>
      /// Saves after filtering out empty deals; a failed merge is logged and the exception is
      /// passed on to the caller.
      /// </summary>
      public  void SetReportToDb(string reportContent)
      {
          var finAnalysis = ReportArgs.CFinAnalysis;
          // The filter runs before the property is set. The stored and merged JSON therefore carry
          // no deals lacking a counterparty name or contract sum, unless the filter itself failed.
          reportContent = DeleteEmptyDeals(reportContent);
          finAnalysis.BankrupsyJson = reportContent;
          try
          {
              // The property is set before Merge, so after a failed merge the in-memory analysis
              // already holds the new JSON.
              Home.Instance.FinAnalizFacade.Merge(finAnalysis);
          }
          catch (Exception e)
          {
              _log.ErrorFormat("{0} JSON:{1}", e.Message, reportContent);
              throw;
          }
        }

      private string DeleteEmptyDeals(string reportContent)
      {
          try
          {
              var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
              var json = serializer.Deserialize<BankrupsyModel>(reportContent);
              // A deal is kept only when both texts are non-empty. A null deal list, counterparty
              // or contract throws and is caught below.
              json.Сделки = json.Сделки.Where(
                                      d =>
                                      !String.IsNullOrEmpty(d.Контрагент.Наименование) &&
                                      !String.IsNullOrEmpty(d.Договор.Сумма)).ToList();
              return serializer.Serialize(json);
          }
          catch (Exception ex)
          {
              // On any error the input is returned unfiltered, so saving still goes ahead.
              _log.ErrorFormat("Ошибка проверки сделок: {0}", ex.Message);
              return reportContent;
          }
      }
        private АУ FillAmaData()
        {

            // The approval date is formatted as day.month.four-digit year and left empty when not
            // set; the decision number is copied as is.
            return new АУ()
            {
                Имя = ReportArgs.FaFinAnalysisVariables.Manager,
                ДатаУтверждения = ReportArgs.FaFinAnalysisVariables.TemporaryManagerApprovedDate.HasValue
                                      ? string.Format(
                                          "{0:dd.MM.yyyy}", ReportArgs.FaFinAnalysisVariables.TemporaryManagerApprovedDate
                                          )
                                      : "",
                НомерОпределения =
                    ReportArgs.FaFinAnalysisVariables.
                    TemporaryManagerApprovedNumber
            };
        }
        private Должник FillDebtporData()
        {

            // Debtor fields are read from the analysis's Deptor, which must be set.
            return new Должник()
            {
                Наименование = ReportArgs.CFinAnalysis.Deptor.Name,
                Адрес = ReportArgs.CFinAnalysis.Deptor.FmtRegAddress,
                ИНН = ReportArgs.CFinAnalysis.Deptor.INN,
                ОКПО = ReportArgs.CFinAnalysis.Deptor.ZKPO,
            };
        }
        private Суд FillCourtData()
        {

            return new Суд()
            {
                // The analysis holds no court address; the SRO's address belongs to the SRO only.
                Адрес = string.Empty,
                Наименование = ReportArgs.FaFinAnalysisVariables.ArbitrationCourtName
            };
        }
        private СРО FillSroData()
        {

            return new СРО()
            {

                Адрес = ReportArgs.FaFinAnalysisVariables.SroPlace,
                Наименование = ReportArgs.FaFinAnalysisVariables.Sro
            };
        }
        private CоставлениеЗаключения FillConclusionsData()
        {

            // Same date format as the manager's approval date, empty when Date has no value.
            return new CоставлениеЗаключения()
            {
                Дата = ReportArgs.FaFinAnalysisVariables.Date.HasValue
                           ? string.Format(
                               "{0:dd.MM.yyyy}", ReportArgs.FaFinAnalysisVariables.Date)
                           : "",
                Место = ReportArgs.FaFinAnalysisVariables.Place,
            };
        }
        private ДелоОБанкротстве FillCaselData()
        {

            // Uses the same Date variable as the conclusion date, so both show the same day.
            return new ДелоОБанкротстве()
            {
                Номер = ReportArgs.FaFinAnalysisVariables.ArbitrationCourtNumber,
                ДатаВынесРешения = ReportArgs.FaFinAnalysisVariables.Date.HasValue
                                       ? string.Format(
                                           "{0:dd.MM.yyyy}", ReportArgs.FaFinAnalysisVariables.Date)
                                       : "",
            };
        }
        private ПериодИсследования FillObservationPeriodData()
        {
            // StartDate and EndDate are formatted without their time part.
            return new ПериодИсследования()
            {
                Начало = string.Format("{0:dd.MM.yyyy}", ReportArgs.CFinAnalysis.StartDate.Date),
                Конец = string.Format("{0:dd.MM.yyyy}", ReportArgs.CFinAnalysis.EndDate.Date)
            };
        }


        private List<ЕдиничныйПериод> FillSinglePeriodData()
        {
            // One entry per period in the order of Periods. The reporting date comes from
            // QuarterDate for quarterly steps and from DateTitleByStep otherwise.
            return ReportArgs.Periods.Select(p => new ЕдиничныйПериод
            {
                КАБЛ = p.КАбЛ,
                КТЛ = p.КТЛ,
                ПОД = p.ПООДеА,
                СПТО = p.СПпТО,
                ОтчетнаяДата = p.StepIsQuarter ? p.QuarterDate : p.DateTitleByStep
            }).ToList();
        }
    }
}
