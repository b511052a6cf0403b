/*
 * Builds the bankruptcy report model from a financial analysis, its periods and the user's
 * variables, turns it into JSON with JavaScriptSerializer, and stores that JSON on the analysis
 * record through the analysis facade. BankrupsyReportArgs carries the inputs, and every fill
 * method reads them through ReportArgs, so ReportArgs and its CFinAnalysis and
 * FaFinAnalysisVariables must be set before any of them runs. ImportDeals merges a JSON array of
 * deals into either the stored JSON or a freshly built model, saves it, and raises the import
 * event only when the save reports success. FeelModel rebuilds the model from current data but
 * keeps the stored conclusions and deals. The BankrupsyJson property of the analysis is the state
 * these methods share: IsBankrupsyDataAreEmpty tests it, RestoreBankrupsyDataFromDb reads it and
 * SetReportToDb overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.BLL;

// ReSharper disable CheckNamespace
namespace Deals {
    /// <summary>
    /// Handler signature for the event raised after imported deals are saved; ImportDeals passes
    /// the type object as sender, not the factory instance.
    /// </summary>
    public delegate void DealsHasSucussfullImportedToDataBase(object sender, DealsHasSucussfullImportedEventArgs evArgs);

    /// <summary>
    /// В аргументы для построения модели необходимы:
    /// 1. Текущий ФО - с данными факторными данными для всех периодов анализа
    /// 2. Данные из персональных данных пользователя - ФИО, дата и место составления заключения и пр.
    /// </summary>
    public class BankrupsyReportArgs {
        /// <summary>
        /// Source of the stored JSON (BankrupsyJson), the debtor, the study dates and Step used by
        /// the fill methods.
        /// </summary>
        public CFinAnalysis CFinAnalysis { get; set; }

        /// <summary>
        /// Enumerated by FillDebtorDebt and FillSinglePeriodData, so a null list makes both throw;
        /// an empty list gives zero debt and no period entries.
        /// </summary>
        public IList<CPeriod> Periods { get; set; }

        public FinAnalysisVariables FaFinAnalysisVariables { get; set; }

        /// <summary>
        /// Stores the references as given, with no null checks.
        /// </summary>
        public BankrupsyReportArgs(CFinAnalysis cFinAnalysis, FinAnalysisVariables faFinAnalysisVariables, IList<CPeriod> periods) {
            CFinAnalysis           = cFinAnalysis;
            FaFinAnalysisVariables = faFinAnalysisVariables;
            Periods                = periods;
        }
    }

    public class BankrupsyJsonFabric {
        /// <summary>
        /// Last result of FeelModel, written and returned only there.
        /// </summary>
        private string _reportContent;

        public string ReportContent {
            get; set;
        }

        /// <summary>
        /// Raised by ImportDeals only after SetReportToDb returns true; the message carries the
        /// number of deals saved.
        /// </summary>
        public event DealsHasSucussfullImportedToDataBase DealsHasSuccessfullImportedToDataBase;

        public BankrupsyReportArgs ReportArgs {
            get; set;
        }

        // логер
        public ILog _log = LogManager.GetLogger(typeof(BankrupsyJsonFabric));

        /// <summary>
        /// Holds reportArgs by reference, so later changes to the analysis are seen by every fill
        /// call.
        /// </summary>
        public BankrupsyJsonFabric(BankrupsyReportArgs reportArgs) {
            ReportArgs = reportArgs;
        }

        /// <summary>
        /// True when the analysis has no stored JSON (null or empty), which decides between
        /// building a fresh model and reusing the stored one.
        /// </summary>
        public bool IsBankrupsyDataAreEmpty {
            get {
                return string.IsNullOrEmpty(ReportArgs.CFinAnalysis.BankrupsyJson);
            }
        }

        /// <summary>
        /// Null or empty input returns before anything is built or saved.
        /// </summary>
        public void ImportDeals(string importedDeals) {
            if(string.IsNullOrEmpty(importedDeals))
                return;
            var jq = new JavaScriptSerializer();
            // With no stored JSON, FeelModel returns a fresh model without deals; otherwise the
            // stored JSON is used as is, so debtor, court and period data are not refreshed by an
            // import.
            var json = IsBankrupsyDataAreEmpty
                                  ? FeelModel()
                                  : ReportArgs.CFinAnalysis.BankrupsyJson;
            var parseModel = jq.Deserialize<BankrupsyModel>(json);
            var deals = string.IsNullOrEmpty(importedDeals) ? new List<Сделки>() : jq.Deserialize<List<Сделки>>(importedDeals);
            // Replaces the whole deal list instead of appending: stored JSON with 3 deals plus an
            // import of 2 gives a model with 2 deals.
            parseModel.Сделки = deals;
            var serializeModel = jq.Serialize(parseModel);
            // The message counts the deals sent to the save call; SetReportToDb does not rethrow a
            // failed save, but the event is not raised then.
            bool saved = SetReportToDb(serializeModel);
            // Вызываем событие DealsHasSuccessfullImportedToDataBase
            if(!saved || DealsHasSuccessfullImportedToDataBase == null)
                return;
            // For an import of 2 deals the message ends with ": 2".
            var message = string.Format("Количество импортированных в базу сделок: {0}", deals.Count);
            DealsHasSuccessfullImportedToDataBase(typeof(BankrupsyJsonFabric), new DealsHasSucussfullImportedEventArgs(message));
        }

        /// <summary>
        /// With stored JSON, the model is rebuilt from current data and then gets the stored
        /// ПризнакиПред, ПризнакиФикт and Сделки, so saved conclusions and deals survive while the
        /// debtor, period and debt values are recomputed.
        /// </summary>
        public string FeelModel() {
            if(IsBankrupsyDataAreEmpty) {
                _reportContent = FillModel();
            }
            else {
                var parsedBankrupsyJsonData = RestoreBankrupsyDataFromDb();
                var model = FillModel();
                var jq = new JavaScriptSerializer();
                var bankrupsyModel = jq.Deserialize<BankrupsyModel>(parsedBankrupsyJsonData);
                var fillModel = jq.Deserialize<BankrupsyModel>(model);
                // If either JSON yields null, no fields are copied and the fresh model is
                // serialized as it is.
                if(fillModel != null && bankrupsyModel != null)
                {
                    fillModel.ПризнакиПред = bankrupsyModel.ПризнакиПред;
                    fillModel.ПризнакиФикт = bankrupsyModel.ПризнакиФикт;
                    fillModel.Сделки = bankrupsyModel.Сделки;
                }
                _reportContent = jq.Serialize(fillModel);
            }
            return _reportContent;
        }

        /// <summary>
        /// Same model as FillModel() but with Сделки set to the given list.
        /// </summary>
        public string FillModel(List<Сделки> сделки) {
            var сobj = new BankrupsyModel {
                                              highlightReplacement = false,
                                              АУ = FillAmaData(),
                                              СРО = FillSroData(),
                                              Суд = FillCourtData(),
                                              CоставлениеЗаключения = FillConclusionsData(),
                                              ДелоОБанкротстве = FillCaselData(),
                                              Должник = FillDebtporData(),
                                              Сделки = сделки,
                                              ПериодИсследования = FillObservationPeriodData(),
                                              РазмерЕдиничногоПериода = ReportArgs.CFinAnalysis.Step.ToString(),
                                              ЕдиничныйПериод = FillSinglePeriodData(),
                                              ПризнакиПред = FillPredConclusions(),
                                              ПризнакиФикт = FillFictConclusions(),
                                              Задолженность = FillDebtorDebt()
                                          };

            var jq = new JavaScriptSerializer();
            var result = jq.Serialize(сobj);
            return result;
        }

        /// <summary>
        /// Leaves Сделки unset, so the resulting JSON holds null for deals until ImportDeals or
        /// FeelModel supplies them.
        /// </summary>
        public string FillModel() {
            var сobj = new BankrupsyModel {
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
                Задолженность = FillDebtorDebt()
                                              };
            var jq = new JavaScriptSerializer();
            var result = jq.Serialize(сobj);
            return result;
        }

        /// <summary>
        /// Adds the b1700 factor value of each period; periods without that code are skipped.
        /// Example: values 100 and 250 plus a period lacking b1700 give 350.
        /// </summary>
        private decimal FillDebtorDebt() {
            var sum = 0m;
            foreach(var period in ReportArgs.Periods) {
                CFactorValue factorValue;
                period.FactorValues.TryGetValue(FCode.b1700, out factorValue);
                if(factorValue != null) {
                    sum += factorValue.Value;
                }
            }
            return sum;
        }

        /// <summary>
        /// Placeholder with key -1 and text saying no conclusion was made; FeelModel replaces it
        /// with the stored one when stored JSON exists.
        /// </summary>
        private static ПризнакиПред FillPredConclusions() {
            var predPr = new ПризнакиПред() {
                                                key     = -1, val = "Вывод по преднамеренному банкротству не сделан"
                                            };
            return predPr;
        }

        /// <summary>
        /// Placeholder with key -1, replaced by the stored value in FeelModel just as in
        /// FillPredConclusions.
        /// </summary>
        private ПризнакиФикт FillFictConclusions() {
            var predPr = new ПризнакиФикт { key = -1, val = "Вывод по фиктивному банкротству не сделан" };
            return predPr;
        }

        /// <summary>
        /// Returns the stored JSON unchanged; no database read happens here.
        /// </summary>
        private string RestoreBankrupsyDataFromDb() {
            return ReportArgs.CFinAnalysis.BankrupsyJson;
        }

        /// <summary>
        /// Writes the JSON onto the analysis record before saving, so the in-memory record holds it
        /// even if the save fails. Returns whether the save succeeded.
        /// </summary>
        public bool SetReportToDb(string reportContent) {
            var cFinAnalysis = ReportArgs.CFinAnalysis;
            cFinAnalysis.BankrupsyJson = reportContent;
            try {
                // Any exception from Save is logged at debug level together with the JSON and
                // swallowed, so the caller sees only false.
                Home.Instance.FinAnalizFacade.Save(cFinAnalysis);
                return true;
            }
            catch(Exception ex) {
                _log.DebugFormat("{0} JSON:{1}", ex.Message, reportContent);
                return false;
            }
        }

        #region "Вспомогательные методы"

        /// <summary>
        /// В управляющие под названием АУ поподают все второстепенные сведения из Персональных данных пользователя
        /// </summary>
        /// <returns></returns>
        private АУ FillAmaData() {
            // A null approval date becomes an empty string; otherwise the date is written as
            // day.month.year with two-digit day and month.
            var approvedDate = ReportArgs.FaFinAnalysisVariables.TemporaryManagerApprovedDate;
            var result = new АУ {
                                    Имя = ReportArgs.FaFinAnalysisVariables.Manager,
                                    ДатаУтверждения = approvedDate != null ? string.Format("{0:dd.MM.yyyy}", approvedDate) : "",
                                    НомерОпределения = ReportArgs.FaFinAnalysisVariables.TemporaryManagerApprovedNumber
                                };
            return result;
        }

        /// <summary>
        /// Reads Deptor directly, so an analysis without a debtor throws here; ОКПО is filled from
        /// ZKPO.
        /// </summary>
        private Должник FillDebtporData() {
            var result = new Должник {
                                         Наименование = ReportArgs.CFinAnalysis.Deptor.Name,
                                         Адрес = ReportArgs.CFinAnalysis.Deptor.FmtRegAddress,
                                         ИНН = ReportArgs.CFinAnalysis.Deptor.INN,
                                         ОКПО = ReportArgs.CFinAnalysis.Deptor.ZKPO
                                     };
            return result;
        }

        private Суд FillCourtData() {
            var result = new Суд {
                                     // The analysis holds no court address; the SRO's address belongs to the SRO only.
                                     Адрес = string.Empty,
                                     Наименование = ReportArgs.FaFinAnalysisVariables.ArbitrationCourtName
                                 };
            return result;
        }

        /// <summary>
        /// The SRO address comes from SroPlace and the name from Sro.
        /// </summary>
        private СРО FillSroData() {
            var result = new СРО {
                                     Адрес = ReportArgs.FaFinAnalysisVariables.SroPlace,
                                     Наименование = ReportArgs.FaFinAnalysisVariables.Sro
                                 };
            return result;
        }

        /// <summary>
        /// Персональные данные пользователя. Данные по составлению заключения.
        /// </summary>
        /// <returns></returns>
        private CоставлениеЗаключения FillConclusionsData() {
            // A null Date gives an empty string, the same rule FillAmaData follows.
            var date = ReportArgs.FaFinAnalysisVariables.Date;
            var result = new CоставлениеЗаключения {
                                                        Дата = date != null ? string.Format("{0:dd.MM.yyyy}", date) : "",
                                                        Место = ReportArgs.FaFinAnalysisVariables.Place
                                                    };
            return result;
        }

        /// <summary>
        /// Reads the same Date variable as FillConclusionsData for the decision date, so both
        /// fields always hold the same string.
        /// </summary>
        private ДелоОБанкротстве FillCaselData() {
            var date = ReportArgs.FaFinAnalysisVariables.Date;
            var result = new ДелоОБанкротстве {
                                                  Номер = ReportArgs.FaFinAnalysisVariables.ArbitrationCourtNumber,
                                                  ДатаВынесРешения = date != null ? string.Format("{0:dd.MM.yyyy}", date) : ""
                                              };
            return result;
        }

        /// <summary>
        /// В этот период попадают только интересующие нас периоды анализа
        /// </summary>
        /// <returns></returns>
        private ПериодИсследования FillObservationPeriodData() {
            // Both analysis dates are written as day.month.year strings.
            var result = new ПериодИсследования {
                                                     Начало = string.Format("{0:dd.MM.yyyy}", ReportArgs.CFinAnalysis.StartDate),
                                                     Конец = string.Format("{0:dd.MM.yyyy}", ReportArgs.CFinAnalysis.EndDate)
                                                 };
            return result;
        }

        /// <summary>
        /// Сюда входит список всех периодов анализа + текущий период
        /// </summary>
        /// <returns></returns>
        private List<ЕдиничныйПериод> FillSinglePeriodData() {
            // получаем список всех найденных периодов анализа
            var galririxAnalizPeriods = ReportArgs.Periods;
            // One entry per period, in list order; КАбЛ, КТЛ, ПООДеА and СПпТО map to КАБЛ, КТЛ,
            // ПОД and СПТО, and the reporting date is QuarterDate for quarter steps, otherwise
            // DateTitleByStep.
            var result = galririxAnalizPeriods.Select(p => new ЕдиничныйПериод {
                                                                              КАБЛ = p.КАбЛ,
                                                                              КТЛ = p.КТЛ,
                                                                              ПОД = p.ПООДеА,
                                                                              СПТО = p.СПпТО,
                                                                              ОтчетнаяДата = (p.StepIsQuarter ? p.QuarterDate : p.DateTitleByStep)
                                                                          }).ToList();
            return result;
        }
        #endregion
    }
}
