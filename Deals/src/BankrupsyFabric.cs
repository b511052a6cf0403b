/*
 * Builds the JSON model for a bankruptcy analysis report and writes edited JSON back to the stored
 * analysis. Every member is static and reads the shared CFinAnalysis, FavVariables and Periods
 * properties, so these must be assigned before FeelModel or either FillModel is called. FillModel
 * puts a BankrupsyModel together from small Fill helpers, each copying values from those
 * properties, and serializes it with JavaScriptSerializer. FeelModel returns that fresh model.
 * When the analysis already holds saved JSON, it keeps the fresh values but takes the two
 * conclusion sections and the deals from the saved copy. SetReportToDb stores JSON on the shared
 * analysis and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.BLL;

namespace Deals
{
    public class BankrupsyFabric
    {
        /// <summary>
        /// Shared logger, written to by SetReportToDb when a save fails.
        /// </summary>
        public static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(BankrupsyFabric));
        public static CFinAnalysis CFinAnalysis { get; set; }
        public static FinAnalysisVariables FavVariables { get; set; }

        public static IList<CPeriod> Periods { get; set; }
        public static string ReportContent { get; set; }
        private static string _reportContent;

        /// <summary>
        /// True when the analysis has no saved report JSON, either null or empty. It dereferences
        /// CFinAnalysis, so it throws if that property is unset.
        /// </summary>
        public static bool IsBankrupsyDataAreEmpty
        {
           get
            {
                return string.IsNullOrEmpty(CFinAnalysis.BankrupsyJson);
            }
        }


        /// <summary>
        /// Returns the report JSON and also keeps it in _reportContent. With no saved JSON, the
        /// result is just the freshly computed model.
        /// </summary>
        public static string FeelModel()
        {
            if (IsBankrupsyDataAreEmpty)
            {
                _reportContent = FillModel();
            }
            else
            {
                string dbContent = RestoreBankrupsyDataFromDb();
                string jsonData = FillModel();
                
                var s = new JavaScriptSerializer();

                // DeserializeObject yields a Dictionary<string, object> for a JSON object. The as
                // casts give null for any other shape, and the merge below is then skipped.
                var dbDict = s.DeserializeObject(dbContent) as Dictionary<string, object>;
                var jsonDict = s.DeserializeObject(jsonData) as Dictionary<string, object>;

                if (jsonDict != null && dbDict != null)
                {
                    // Only the two conclusion sections and the deals come from the saved JSON.
                    // Every other section is recomputed, so current analysis data replaces the
                    // stored values. The saved JSON must contain all three keys, because the
                    // dictionary indexer throws on a missing key.
                    jsonDict["ПризнакиПред"] = dbDict["ПризнакиПред"];
                    jsonDict["ПризнакиФикт"] = dbDict["ПризнакиФикт"];
                    jsonDict["Сделки"] = dbDict["Сделки"];
                }

                _reportContent = s.Serialize(jsonDict);
            }

            return _reportContent;
        }

        /// <summary>
        /// Same as FillModel() except that the deals section is taken from the caller's list rather
        /// than left unset.
        /// </summary>
        public static string FillModel(List<Сделки> сделки)
        {
            var reportModel = new BankrupsyModel()
            {
                highlightReplacement = false,
                АУ = FillAmaData(),
                СРО = FillSroData(),
                Суд = FillCourtData(),
                CоставлениеЗаключения = FillConclusionsData(),
                ДелоОБанкротстве = FillCaselData(),
                Должник = FillDebtporData(),
                Сделки = сделки,
                ПериодИсследования = FillObservationPeriodData(),
                РазмерЕдиничногоПериода = CFinAnalysis.Step.ToString(),
                ЕдиничныйПериод = FillSinglePeriodData(),
                ПризнакиПред = FillPredConclusions(),
                ПризнакиФикт = FillFictConclusions(),
                Задолженность = FillDebtorDebt()
            };

            var s = new JavaScriptSerializer();
            var wordModelContent = s.Serialize(reportModel);

            return wordModelContent;
        }

        /// <summary>
        /// Builds the model without a deals section. FeelModel supplies that section from the saved
        /// JSON when one exists.
        /// </summary>
        public static string FillModel()
        {
            var reportModel = new BankrupsyModel()
            {
                highlightReplacement = false,
                АУ = FillAmaData(),
                СРО = FillSroData(),
                Суд = FillCourtData(),
                CоставлениеЗаключения = FillConclusionsData(),
                ДелоОБанкротстве = FillCaselData(),
                Должник = FillDebtporData(),
                ПериодИсследования = FillObservationPeriodData(),
                РазмерЕдиничногоПериода = CFinAnalysis.Step.ToString(),
                ЕдиничныйПериод = FillSinglePeriodData(),
                ПризнакиПред = FillPredConclusions(),
                ПризнакиФикт = FillFictConclusions(),
                Задолженность = FillDebtorDebt()
            };

            var s = new JavaScriptSerializer();
            var wordModelContent = s.Serialize(reportModel);

            return wordModelContent;
        }

        /// <summary>
        /// Adds up the b1230 factor across all periods, and a period that lacks that code adds
        /// nothing. For example, values 100 and 50 in two periods and none in a third give 150.
        /// </summary>
        private static decimal FillDebtorDebt()
        {
            var sum = 0m;

            foreach (var p in Periods)
            {
                CFactorValue f1000;
                p.FactorValues.TryGetValue(FCode.b1230, out f1000);

                if (f1000 != null) sum += f1000.Value;
            }

            return sum;
        }

        /// <summary>
        /// Placeholder with key -1 and text stating that no conclusion on deliberate bankruptcy has
        /// been made. When saved JSON exists, FeelModel overwrites it with the stored section.
        /// </summary>
        private static ПризнакиПред FillPredConclusions()
        {
            var result = new ПризнакиПред()
            {
                key = -1,
                val = "Вывод по преднамеренному банкротству не сделан"
            };

            return result;
        }

        /// <summary>
        /// Same placeholder scheme as FillPredConclusions, here for fictitious bankruptcy.
        /// </summary>
        private static ПризнакиФикт FillFictConclusions()
        {
            var result = new ПризнакиФикт()
            {
                key = -1,
                val = "Вывод по фиктивному банкротству не сделан"
            };

            return result;
        }

        /// <summary>
        /// The saved report is the analysis's BankrupsyJson property itself, with no further
        /// lookup.
        /// </summary>
        private static string RestoreBankrupsyDataFromDb()
        {
            return CFinAnalysis.BankrupsyJson;
        }

        public static void SetReportToDb(string reportContent)
        {
            // The JSON is assigned to the shared CFinAnalysis instance before saving; the previous
            // value is put back if Save throws.
            CFinAnalysis finAnalysis = CFinAnalysis;
            var previousJson = finAnalysis.BankrupsyJson;
            finAnalysis.BankrupsyJson = reportContent;

            try
            {
                Home.Instance.FinAnalizFacade.Save(finAnalysis);
            }
            catch (Exception e)
            {
                // Save failures are logged at Debug level, together with the
                // full JSON, and then passed on to the caller.
                BankrupsyFabric._log.DebugFormat("{0} JSON:{1}", e.Message, reportContent);
                finAnalysis.BankrupsyJson = previousJson;
                throw;
            }
        }

        /// <summary>
        /// The approval date is formatted day.month.year with two-digit day and month, or as an
        /// empty string when no date is set.
        /// </summary>
        private static АУ FillAmaData()
        {
            var temporaryManagerApprovedDate = FavVariables.TemporaryManagerApprovedDate;

            var ama = new АУ()
            {
                Имя = FavVariables.Manager,
                ДатаУтверждения = temporaryManagerApprovedDate.HasValue ? string.Format("{0:dd.MM.yyyy}", temporaryManagerApprovedDate.Value) : "",
                НомерОпределения = FavVariables.TemporaryManagerApprovedNumber
            };

            return ama;
        }


        /// <summary>
        /// Copies the debtor's identifying fields; ОКПО takes the debtor's ZKPO value.
        /// </summary>
        private static Должник FillDebtporData()
        {
            var deptor = new Должник()
            {
                Наименование = CFinAnalysis.Deptor.Name,
                Адрес = CFinAnalysis.Deptor.FmtRegAddress,
                ИНН = CFinAnalysis.Deptor.INN,
                ОКПО = CFinAnalysis.Deptor.ZKPO,
            };

            return deptor;
        }

        private static Суд FillCourtData()
        {
            var court = new Суд()
            {
                // The analysis holds no court address; the SRO's address belongs to the SRO only.
                Адрес = string.Empty,
                Наименование = FavVariables.ArbitrationCourtName
            };

            return court;
        }

        /// <summary>
        /// Address and name both come from the FavVariables SRO settings.
        /// </summary>
        private static СРО FillSroData()
        {
            var sro = new СРО()
            {
                Адрес = FavVariables.SroPlace,
                Наименование = FavVariables.Sro,
            };

            return sro;
        }

        /// <summary>
        /// Uses FavVariables.Date, which FillCaselData uses too, so the conclusion date and the
        /// decision date in the output are always equal. An unset date gives an empty string.
        /// </summary>
        private static CоставлениеЗаключения FillConclusionsData()
        {
            var dateTime = FavVariables.Date;

            var data = new CоставлениеЗаключения()
            {
                Дата = dateTime.HasValue ? string.Format("{0:dd.MM.yyyy}", dateTime.Value): "",
                Место = FavVariables.Place
            };

            return data;
        }

        /// <summary>
        /// The case number comes from the arbitration court number setting, and the decision date
        /// is the shared FavVariables.Date.
        /// </summary>
        private static ДелоОБанкротстве FillCaselData()
        {
            var dateTime = FavVariables.Date;

            var data = new ДелоОБанкротстве()
            {
                Номер = FavVariables.ArbitrationCourtNumber,
                ДатаВынесРешения = dateTime.HasValue? string.Format("{0:dd.MM.yyyy}", dateTime.Value) : ""
            };

            return data;
        }


        /// <summary>
        /// Keeps only the date part of the analysis start and end, formatted dd.MM.yyyy.
        /// </summary>
        private static ПериодИсследования FillObservationPeriodData()
        {
            var data = new ПериодИсследования()
            {
                Начало = string.Format("{0:dd.MM.yyyy}",CFinAnalysis.StartDate.Date),
                Конец = string.Format("{0:dd.MM.yyyy}",CFinAnalysis.EndDate.Date)
            };

            return data;
        }

        /// <summary>
        /// Produces one entry per period, in Periods order. The report date is QuarterDate when the
        /// step is quarterly and DateTitleByStep otherwise.
        /// </summary>
        private static List<ЕдиничныйПериод> FillSinglePeriodData()
        {
            var result = Periods
                .Select((p) => new ЕдиничныйПериод()
                {
                    КАБЛ = p.КАбЛ,
                    КТЛ = p.КТЛ,
                    ПОД = p.ПООДеА,
                    СПТО = p.СПпТО,
                    ОтчетнаяДата = p.StepIsQuarter 
                    ? p.QuarterDate : p.DateTitleByStep
                }).ToList();

            return result;
        }

        /// <summary>
        /// Returns a new deals object with no fields set.
        /// </summary>
        private static Сделки FillDealsData()
        {
            var сделки = new Сделки();

            return сделки;
        }
    }
}
