/*
 * Builds the data objects for financial-analysis reports from one analysis record, and exposes the
 * record's document settings as bindable properties. Those settings live in a variables object
 * that is deserialized on first use from the analysis. Each setter raises PropertyChanged, writes
 * the whole variables object back into the analysis, and saves the analysis through the facade.
 * Conclusions are held in an outputs object, read the same lazy way. PrepareDataToFAReport and
 * PrepareDataToDBReport call the Fill methods in a set order to build their report from the
 * analysis, its periods, factor values and debtor. Filling the coefficients may ask the user a
 * yes/no question and saves the analysis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.ReportGeneration.Domain;
using System.Web.Script.Serialization;
using GALRIRIX.BLL.Main.RecoveryOrLossFactorSolvency;
using log4net;
using GALRIRIX.ReportGeneration.Math;

namespace GALRIRIX.ZALTARIX.Reports

{
    /// <summary>
    /// Shared state is the analysis plus three lazy caches (variables, outputs, factor values).
    /// Setting FinAnalysis clears only the outputs cache; the variables and factor-value caches
    /// keep what they already loaded.
    /// </summary>
    public class CtxFinAnalysis:INotifyPropertyChanged
    {
        /// <summary>
        /// One static logger for all instances. It records the table options at debug level and
        /// OKVED lookup failures.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(CtxFinAnalysis));

        
        /// <summary>
        /// The setter unwraps value.Value, so assigning null throws InvalidOperationException
        /// before anything is stored or saved.
        /// </summary>
        public DateTime? DocDate
        {
            get { return FAVariables.Date; }
            set
            {
                FAVariables.Date = value.Value;
                OnPropertyChanged("DocDate");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// Like every settings property here, the setter stores the value, raises the change event
        /// and then saves the whole analysis. So one assignment means one database save.
        /// </summary>
        public string DocPlace
        {
            get { return FAVariables.Place; }
            set
            {
                FAVariables.Place = value;
                OnPropertyChanged("DocPlace");
                SaveFAVariables();
            }
        }
        public string DocAU
        {
            get { return FAVariables.Manager; }
            set
            {
                FAVariables.Manager = value;
                OnPropertyChanged("DocAU");
                SaveFAVariables();
            }
        }
        public string DocSRO
        {
            get { return FAVariables.Sro; }
            set
            {
                FAVariables.Sro = value;
                OnPropertyChanged("DocSRO");
                SaveFAVariables();
            }
        }
        public string DocSROPlace
        {
            get { return FAVariables.SroPlace; }
            set
            {
                FAVariables.SroPlace = value;
                OnPropertyChanged("DocSROPlace");
                SaveFAVariables();
            }
        }
        public double DocRefinancingRate
        {
            get { return FAVariables.RefinancingRate; }
            set
            {
                FAVariables.RefinancingRate = value;
                OnPropertyChanged("DocRefinancingRate");
                SaveFAVariables();
            }
        }

        public string DocArbitrationCourtName
        {
            get { return FAVariables.ArbitrationCourtName; }
            set
            {
                FAVariables.ArbitrationCourtName = value;
                OnPropertyChanged("DocArbitrationCourtName");
                SaveFAVariables();
            }
        }

        public string DocArbitrationCourtNumber
        {
            get { return FAVariables.ArbitrationCourtNumber; }
            set
            {
                FAVariables.ArbitrationCourtNumber = value;
                OnPropertyChanged("DocArbitrationCourtNumber");
                SaveFAVariables();
            }
        }

        public string DocTemporaryManagerApprovedNumber
        {
            get { return FAVariables.TemporaryManagerApprovedNumber; }
            set
            {
                FAVariables.TemporaryManagerApprovedNumber = value;
                OnPropertyChanged("DocTemporaryManagerApprovedNumber");
                SaveFAVariables();
            }
        }

        public DateTime? DocTemporaryManagerApprovedDate
        {
            get { return FAVariables.TemporaryManagerApprovedDate; }
            set
            {
                FAVariables.TemporaryManagerApprovedDate = value;
                OnPropertyChanged("DocTemporaryManagerApprovedDate");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// A stored value of zero or below reads as 7, e.g. 0 or -3 gives 7. That default is
        /// written into FAVariables but not saved. The setter accepts any Int16, so a non-positive
        /// value is stored and then replaced on the next read.
        /// </summary>
        public Int16 MaxCountPeriodsHorizontal_Balance
        {
            get
            {
                if (FAVariables.MaxCountPeriodsHorizontal_Balance <= 0)
                {
                    FAVariables.MaxCountPeriodsHorizontal_Balance = 7;
                }
                return FAVariables.MaxCountPeriodsHorizontal_Balance;
            }
            set
            {
                FAVariables.MaxCountPeriodsHorizontal_Balance = value;
                OnPropertyChanged("MaxCountPeriodsHorizontal_Balance");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// Same rule as the balance table: any value of zero or below reads as 7 and is kept in
        /// memory only.
        /// </summary>
        public Int16 MaxCountPeriodsHorizontal_Indicators
        {
            get
            {
                if (FAVariables.MaxCountPeriodsHorizontal_Indicators <= 0)
                {
                    FAVariables.MaxCountPeriodsHorizontal_Indicators = 7;
                }
                return FAVariables.MaxCountPeriodsHorizontal_Indicators;
            }
            set
            {
                FAVariables.MaxCountPeriodsHorizontal_Indicators = value;
                OnPropertyChanged("MaxCountPeriodsHorizontal_Indicators");
                SaveFAVariables();
            }
        }

        public ReportGeneration.Domain.TypeTable TypeTable_Balance
        {
            get
            {
                // An unset or zero value is replaced by Simplified and kept in memory. It reaches
                // storage with the next save.
                if (!FAVariables.TypeTable_Balance.HasValue || FAVariables.TypeTable_Balance==0)
                {
                    FAVariables.TypeTable_Balance = ReportGeneration.Domain.TypeTable.Simplified;
                }
                return FAVariables.TypeTable_Balance.Value;
            }
            set
            {
                FAVariables.TypeTable_Balance = value;
                OnPropertyChanged("TypeTable_Balance");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// Unset or zero falls back to Horizontal, written into memory but not saved until some
        /// setter saves.
        /// </summary>
        public ReportGeneration.Domain.TableTextOrientation TableTextOrientation_Balance
        {
            get
            {
                if (!FAVariables.TableTextOrientation_Balance.HasValue || FAVariables.TableTextOrientation_Balance==0)
                {
                    FAVariables.TableTextOrientation_Balance = ReportGeneration.Domain.TableTextOrientation.Horizontal;
                }
                return FAVariables.TableTextOrientation_Balance.Value;
            }
            set
            {
                FAVariables.TableTextOrientation_Balance = value;
                OnPropertyChanged("TableTextOrientation_Balance");
                SaveFAVariables();
            }
        }


        public ReportGeneration.Domain.TableTextOrientation TableTextOrientation_Indicators
        {
            get
            {
                if (!FAVariables.TableTextOrientation_Indicators.HasValue || FAVariables.TableTextOrientation_Indicators == 0)
                {
                    FAVariables.TableTextOrientation_Indicators = ReportGeneration.Domain.TableTextOrientation.Horizontal;
                }
                return FAVariables.TableTextOrientation_Indicators.Value;
            }
            set
            {
                FAVariables.TableTextOrientation_Indicators = value;
                OnPropertyChanged("TableTextOrientation_Indicators");
                SaveFAVariables();
            }
        }


        public ReportGeneration.Domain.TableOrientation TableOrientation_Balance
        {
            get
            {
                if (!FAVariables.TableOrientation_Balance.HasValue || FAVariables.TableOrientation_Balance==0)
                {
                    // The balance table defaults to Vertical, while the indicators table below
                    // defaults to Horizontal.
                    FAVariables.TableOrientation_Balance = ReportGeneration.Domain.TableOrientation.Vertical;
                }
                return FAVariables.TableOrientation_Balance.Value;
            }
            set
            {
                FAVariables.TableOrientation_Balance = value;
                OnPropertyChanged("TableOrientation_Balance");
                SaveFAVariables();
            }
        }

        public ReportGeneration.Domain.TableOrientation TableOrientation_Indicators
        {
            get
            {
                if (!FAVariables.TableOrientation_Indicators.HasValue || FAVariables.TableOrientation_Indicators == 0)
                {
                    FAVariables.TableOrientation_Indicators = ReportGeneration.Domain.TableOrientation.Horizontal;
                }
                return FAVariables.TableOrientation_Indicators.Value;
            }
            set
            {
                FAVariables.TableOrientation_Indicators = value;
                OnPropertyChanged("TableOrientation_Indicators");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// An unset flag reads as false and is written back into FAVariables in memory.
        /// </summary>
        public Boolean TurnHeaderText_Balance
        {
            get
            {
                if (!FAVariables.TurnHeaderText_Balance.HasValue)
                {
                    FAVariables.TurnHeaderText_Balance = false;
                }
                return FAVariables.TurnHeaderText_Balance.Value;
            }
            set
            {
                FAVariables.TurnHeaderText_Balance = value;
                OnPropertyChanged("TurnHeaderText_Balance");
                SaveFAVariables();
            }
        }

        public Boolean TurnHeaderText_Indicators
        {
            get
            {
                if (!FAVariables.TurnHeaderText_Indicators.HasValue)
                {
                    FAVariables.TurnHeaderText_Indicators = false;
                }
                return FAVariables.TurnHeaderText_Indicators.Value;
            }
            set
            {
                FAVariables.TurnHeaderText_Indicators = value;
                OnPropertyChanged("TurnHeaderText_Indicators");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// Unlike the getters above, a missing value yields true without being written back, so
        /// nothing is stored until the setter runs.
        /// </summary>
        public bool ShowColumnWithDeflectionBetweenPeriods
        {
            get { return FAVariables.ShowColumnWithDeflectionBetweenPeriods ?? true; }
            set { FAVariables.ShowColumnWithDeflectionBetweenPeriods = value;
                OnPropertyChanged("ShowColumnWithDeflectionBetweenPeriods");
                SaveFAVariables();
            }
        }

        public bool ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency
        {
            get { return FAVariables.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency ?? true; }
            set { FAVariables.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency = value;
                OnPropertyChanged("ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency");
                SaveFAVariables();
            }
        }

        /// <summary>
        /// The outputs cache is filled by FAOutputs and then changed in place by
        /// FillCoefficientsAndIndicators before it is serialized back.
        /// </summary>
        private CFinAnalysis _finAnalysis;
        private Dictionary<string, IList<ComplexFactorValue>> _factorValues;
        private FinAnalysisOutputs _faOutputs;
        /// <summary>
        /// SaveFAVariables serializes this field directly, not through the property. Each setter
        /// reads FAVariables before saving, so the field is loaded by then.
        /// </summary>
        public FinAnalysisVariables _faVariables;

        /// <summary>
        /// These auto-properties are not stored in FAVariables and raise no change event.
        /// </summary>
        public string DocNumber { get; set; }

        public string DocDirName { get; set; }
        public string DocFileName { get; set; }

        public ArrayList CustomKeys { get; set; }

        /// <summary>
        /// Set only by the constructor, and only when the analysis has a debtor. FillOptions and
        /// FillInsolvent dereference it.
        /// </summary>
        public CParty Deptor { get; set; }
        /// <summary>
        /// Clearing _faOutputs makes the next FAOutputs read deserialize the new analysis's Outputs
        /// string.
        /// </summary>
        public CFinAnalysis FinAnalysis { get { return _finAnalysis; } set { _finAnalysis = value; _faOutputs = null; } }

        /// <summary>
        /// Loaded once per instance from the facade and never refreshed. Later period changes are
        /// not seen by the same context.
        /// </summary>
        public Dictionary<string, IList<ComplexFactorValue>> FactorValues
        {
            get
            {
                if (_factorValues == null)
                {
                    _factorValues = Home.Instance.FinAnalizFacade.GetFactorValues(FinAnalysis);
                }
                return _factorValues;
            }
        }

        /// <summary>
        /// A null or empty Outputs string gives a fresh empty outputs object instead of a
        /// deserialization attempt.
        /// </summary>
        public FinAnalysisOutputs FAOutputs
        {
            get
            {
                if (_faOutputs == null)
                {
                    _faOutputs = string.IsNullOrEmpty(FinAnalysis.Outputs) ? 
                                                new FinAnalysisOutputs() : 
                                                FinAnalysisOutputs_Serializer.DeSerialize(FinAnalysis.Outputs);
                }
                return _faOutputs;
            }
        }

        /// <summary>
        /// A null or empty Variables string gives a new FinAnalysisVariables whose getters then
        /// apply their defaults.
        /// </summary>
        public FinAnalysisVariables FAVariables
        {
            get
            {
                if (_faVariables == null)
                {
                    _faVariables = string.IsNullOrEmpty(FinAnalysis.Variables) ?
                                                new FinAnalysisVariables() :
                                                Serializer<FinAnalysisVariables>.DeSerialize(FinAnalysis.Variables);
                }
                return _faVariables;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event works when nobody has subscribed.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged = new PropertyChangedEventHandler((sender,e)=>{}) ;


        /// <summary>
        /// Assigns through the FinAnalysis property so the outputs cache starts clear. A null
        /// analysis throws NullReferenceException at the Deptor check.
        /// </summary>
        public CtxFinAnalysis(CFinAnalysis finAnalysis)
        {
            FinAnalysis = finAnalysis;
            if (FinAnalysis.Deptor != null)
            {
                Deptor = FinAnalysis.Deptor;
            }
            DocDirName = string.Empty;
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The whole variables object is serialized and the whole analysis saved, not just the
        /// changed field.
        /// </summary>
        private void SaveFAVariables()
        {
            FinAnalysis.Variables = Serializer<FinAnalysisVariables>.Serialize(_faVariables);
            Home.Instance.FinAnalizFacade.Save(FinAnalysis);
        }

        /// <summary>
        /// Regenerates the recommended conclusions from the current periods and merges them into
        /// the stored outputs. It may prompt the user, then saves the outputs. Finally it adds one
        /// CalculatedParameter per factor to data, with its conclusion text and dated values.
        /// </summary>
        private void FillCoefficientsAndIndicators(IDictionary<string, CalculatedParameter> data)
        {
            var periods = Home.Instance.PeriodFacade.GetByFinAnalysis(FinAnalysis);
            var newOutputs = Home.Instance.FinAnalizFacade.GenerateOutputs(periods);
            var outputReportTemplates = new Dictionary<string, string>();
            foreach (var key in CFactorInfo.FactorNames.Keys)
            {
                // Both indexers throw KeyNotFoundException if a factor name has no entry in the
                // new or the stored outputs.
                var newEtalon = newOutputs.Outputs[key];
                var faEtalon = FAOutputs.Outputs[key];
                // Example: stored recommended A, chosen C, template T1; new recommended B. With a
                // new template T2 the key is queued for the prompt and C stays for now. With the
                // same T1, C is replaced by B. Either way the stored recommended text becomes B.
                if (faEtalon.ВыводРекомендуемый != newEtalon.ВыводРекомендуемый)
                {
                    if (!String.IsNullOrEmpty(faEtalon.ВыводВыбранный))
                    {
                        if (faEtalon.OutputReportTemplate != newEtalon.OutputReportTemplate)
                        {
                            outputReportTemplates.Add(key,newEtalon.OutputReportTemplate);
                        }
                        else
                        {
                            faEtalon.ВыводВыбранный = newEtalon.ВыводРекомендуемый;
                        }
                    }
                    faEtalon.ВыводРекомендуемый = newEtalon.ВыводРекомендуемый;
                }
            }
            // True means a non-empty user-chosen conclusion wins over the recommended one. A yes
            // answer turns it off for every factor, not only the listed ones.
            var replaceRecomendedText = true;
            if (outputReportTemplates.Count > 0)
            {
                // The message lists each queued factor by name and asks whether to replace the
                // earlier choices with the recommended ones.
                var mesage = new StringBuilder(" В связи с изменениями рекомендуется пересмотреть выводы для:\n \n");
                foreach (var key in outputReportTemplates.Keys)
                {
                    var faName = String.Empty;

                    CFactorInfo.FactorNames.TryGetValue(key,out faName);
                    // Long names are cut for the prompt. Example: a 75-character name keeps its
                    // first 60 characters, trimmed, followed by "...".
                    if (faName.Length > 60)
                    {
                        faName = faName.Remove(60).Trim() + "...";
                    }
                    mesage.Append("- " + faName +  "\n");
                }
                mesage.Append("\n Заменить выбранные Вами ранее выводы рекомендованными нами?");

                // Blocks until the user answers, and is only reached when at least one factor has
                // both a chosen conclusion and a changed template.
                var answer = AskYesNo(mesage.ToString());
                if (answer)
                {
                    replaceRecomendedText = false;
                    foreach (var key in outputReportTemplates.Keys)
                    {
                        // Clearing the choice and installing the new template makes these factors
                        // fall back to the recommended text.
                        FAOutputs.Outputs[key].ВыводВыбранный = String.Empty;
                        var reportTemplate = String.Empty;
                        outputReportTemplates.TryGetValue(key, out reportTemplate);
                        FAOutputs.Outputs[key].OutputReportTemplate = reportTemplate;
                    }
                }
            }
            // Saved on every call, even when nothing changed. The save also writes whatever
            // Variables string the analysis currently holds.
            FinAnalysis.Outputs = FinAnalysisOutputs_Serializer.Serialize(FAOutputs);
            Home.Instance.FinAnalizFacade.Save(FinAnalysis);

            // Factors present in FactorValues but absent from the outputs get a parameter with no
            // conclusion set.
            foreach (var pair in FactorValues)
            {
                var parameter = new CalculatedParameter();
                data.Add(pair.Key, parameter);
                if (FAOutputs.Outputs.ContainsKey(pair.Key)) {
                    if (replaceRecomendedText && !String.IsNullOrEmpty(FAOutputs.Outputs[pair.Key].ВыводВыбранный))
                    {
                        parameter.Conclusion = FAOutputs.Outputs[pair.Key].ВыводВыбранный;
                    }
                    else
                    {
                        parameter.Conclusion = FAOutputs.Outputs[pair.Key].ВыводРекомендуемый;
                    }
                }
                parameter.Values = new List<CalculatedValue>();
                foreach (var cfkv in pair.Value)
                {
                    var value = cfkv.Value;
                    // Dates are formatted with the current culture's short date pattern.
                    parameter.Values.Add(new CalculatedValue { Date = cfkv.Date.ToShortDateString(), Value = value });
                }
            }
        }

        /// <summary>
        /// The prompt stands in a method of its own, so that the report data is prepared where the
        /// WPF assemblies are absent (the tests under Mono) as long as no prompt is needed.
        /// </summary>
        private static bool AskYesNo(string message)
        {
            return Alert.YesNo((Window)null, message);
        }

        private void FillPrimalBalances(PrimaryDataReport data)
        {
            var periods = Home.Instance.PeriodFacade.GetByFinAnalysis(FinAnalysis);
        }

        /// <summary>
        /// Adds one balance per period in the order the facade returns them. Each factor value
        /// becomes an account whose code is the key cast to int.
        /// </summary>
        private void FillPeriods(PrimaryDataReport data)
        {
            foreach (var period in Home.Instance.PeriodFacade.GetByFinAnalysis(FinAnalysis))
            {
                var pb = new PrimaryBalanse();
                data.PrimaryBalanses.Add(pb);
                pb.Date = period.Date.ToShortDateString();
                pb.Accounts = new List<Account>();
                foreach (var factorValue in period.FactorValues)
                {
                    var value = factorValue.Value.Value;
                    var account = new Account { Code = (int)factorValue.Key, Value = value };
                    pb.Accounts.Add(account);
                }
            }
        }
        
        /// <summary>
        /// Copies the three overall conclusions as stored. Nothing is recomputed here.
        /// </summary>
        private void FillConclusions(PrimaryDataReport data)
        {
            data.Goals.Output1 = FAOutputs.FinAnalysisOutput1;
            data.Goals.Output2 = FAOutputs.FinAnalysisOutput2;
            data.Goals.Output3 = FAOutputs.FinAnalysisOutput3;
        }

        /// <summary>
        /// Reading the option properties may write their defaults into FAVariables without saving
        /// them.
        /// </summary>
        private void FillOptions(MainOptions data)
        {
            // Any FactorUnit other than RUR_1K is reported in plain roubles.
            data.Units = FinAnalysis.FactorUnit == FactorUnits.RUR_1K ? "тыс. руб." : "руб.";

            data.TableOfBalance.MaxCountPeriodsHorizontal = MaxCountPeriodsHorizontal_Balance;
            data.TableOfBalance.TableOrientation = TableOrientation_Balance;
            data.TableOfBalance.TableTextOrientation = TableTextOrientation_Balance;
            data.TableOfBalance.TurnHeaderText = TurnHeaderText_Balance;
            data.TableOfBalance.TypeTable = TypeTable_Balance;

            // The logged values are those copied into the report, after defaults were applied.
            _log.Debug("TableOfBalance {");
            _log.DebugFormat("MaxCountPeriodsHorizontal {0}", data.TableOfBalance.MaxCountPeriodsHorizontal);
            _log.DebugFormat("TableOrientation {0}", data.TableOfBalance.TableOrientation);
            _log.DebugFormat("TableTextOrientation {0}", data.TableOfBalance.TableTextOrientation);
            _log.DebugFormat("TurnHeaderText {0}", data.TableOfBalance.TurnHeaderText);
            _log.DebugFormat("TypeTable {0}", data.TableOfBalance.TypeTable);
            _log.Debug("} TableOfBalance");

            data.TableOfIndicators.MaxCountPeriodsHorizontal = MaxCountPeriodsHorizontal_Indicators;
            data.TableOfIndicators.TableOrientation = TableOrientation_Indicators;
            data.TableOfIndicators.TableTextOrientation = TableTextOrientation_Indicators;
            data.TableOfIndicators.TurnHeaderText = TurnHeaderText_Indicators;

            _log.Debug("TableOfIndicators {");
            _log.DebugFormat("MaxCountPeriodsHorizontal {0}", data.TableOfIndicators.MaxCountPeriodsHorizontal);
            _log.DebugFormat("TableOrientation {0}", data.TableOfIndicators.TableOrientation);
            _log.DebugFormat("TableTextOrientation {0}", data.TableOfIndicators.TableTextOrientation);
            _log.DebugFormat("TurnHeaderText {0}", data.TableOfIndicators.TurnHeaderText);
            _log.Debug("} TableOfIndicators");

            // This needs a non-null Deptor. The constructor only sets it when the analysis has a
            // debtor. A debtor without a balance option reports the full balance.
            data.IsSimplified = Deptor.BalanceOption != null && !Deptor.BalanceOption.IsFullBalance;
            data.ShowColumnWithDeflectionBetweenPeriods = ShowColumnWithDeflectionBetweenPeriods;
            // The report receives the enum member's name as text.
            data.ProcedureType = FinAnalysis.ProcedureType.ToString();
        }

        /// <summary>
        /// Copies debtor details and the mass-object list into the report. The OKVED codes split
        /// here are later looked up by FillOkveds.
        /// </summary>
        private void FillInsolvent(Insolvent data)
        {
            data.Name = Deptor.Name;
            data.OGRN = Deptor.OGRN;
            // A null or empty string gives null, which FillOkveds checks for. Codes are split on
            // commas only, so "01.1, 02.2" yields " 02.2" with its leading space.
            data.CodesOfOKVED = String.IsNullOrEmpty(Deptor.Okved) ? null : Deptor.Okved.Split(',');
            data.OKPO = Deptor.ZKPO;
            data.Address = Deptor.FmtRegAddress;
            data.Region = CAddress.DetectRegionByRegionList(Deptor.FmtRegAddress);
            data.INN = Deptor.INN;
            data.NumberOfEmployees = Deptor.NumberOfEmployees;


            // Получение данных из Финанализа.
            var finAnalysis = FinAnalysis;

            var amaItems = finAnalysis.MassObjectsJson;

            var results = new List<AmaItems>();

            // Without stored JSON the report gets an empty list. Malformed JSON throws here, since
            // no catch surrounds it.
            if (amaItems != null)
            {
                // The raised limit lets large stored JSON deserialize; the serializer's default
                // limit is much smaller.
                var serializer = new JavaScriptSerializer
                {
                    MaxJsonLength = Int32.MaxValue
                };
                results = serializer.Deserialize<List<AmaItems>>(amaItems);
            }

            data.AmaItems = results;
        }

        private void FillVenue(Venue data)
        {
            data.Address = DocPlace;
            // A null DocDate turns into an empty string, because ToString on an empty nullable
            // returns "".
            data.Date = DocDate.ToString();
        }

        /// <summary>
        /// A new self-regulatory organization object is created each call, while data.Approved is
        /// expected to exist already.
        /// </summary>
        private void FillTemporaryManager(TemporaryManager data)
        {
            data.Name = DocAU;
            data.SelfRregulatoryOrganization = new SelfRregulatoryOrganization();
            data.SelfRregulatoryOrganization.Address = DocSROPlace;
            data.SelfRregulatoryOrganization.Name = DocSRO;
            data.Approved.Date = DocTemporaryManagerApprovedDate.ToString();
            data.Approved.Number = DocTemporaryManagerApprovedNumber;
        }

        private void FillArbitrationCourt(ArbitrationCourt data)
        {
            data.Name = DocArbitrationCourtName;
            data.Number = DocArbitrationCourtNumber;
        }

        private void FillProperties(Properties data)
        {
            data.DateCompilation = FinAnalysis.DateCompilation.ToString();
        }

        /// <summary>
        /// Last() throws InvalidOperationException when the analysis has no periods. The figures
        /// come from the last period and are formatted with two decimals, e.g. 1234.5 gives
        /// "1234.50" with the culture's separator.
        /// </summary>
        private void FillBreakEven(PrimaryDataReport data)
        {
            var periods = Home.Instance.PeriodFacade.GetByFinAnalysis(FinAnalysis);

            var period = periods.Last();

            data.BreakEvenComposes.BreakEven = period.ТБД.ToString("F2");
            data.BreakEvenComposes.FactorOfSafety = period.ЗПД.ToString("F2");

            data.BreakEvenComposes.FixedCosts = period.Зпост.ToString("F2");
            data.BreakEvenComposes.Revenue = period.В.ToString("F2");
            data.BreakEvenComposes.VariableCosts = period.Зпер.ToString("F2");
            // Total costs are fixed plus variable costs of the last period, e.g. 300 + 200 gives
            // "500.00".
            data.BreakEvenComposes.Costs = (period.Зпост + period.Зпер).ToString("F2");
            // The forecast steps by years for a yearly analysis, by quarters otherwise.
            var useRatioSolvency = FinAnalysis.Step == FinAnalysisSteps.Year;
            // The forecasts use every period, not just the last, as date and amount pairs.
            data.BreakEvenComposes.RevenuePrediction = ExtrapolationFA.GetGraph(periods.Select(p=>new KeyValuePair<DateTime, decimal>(p.Date, p.В)),useRatioSolvency);
            data.BreakEvenComposes.CostsPrediction = ExtrapolationFA.GetGraph(periods.Select(p => new KeyValuePair<DateTime, decimal>(p.Date, p.Зсумм)), useRatioSolvency);
        }

        /// <summary>
        /// The model flag is read from the same instance after GetFactor has run, so these two
        /// lines keep their order.
        /// </summary>
        private void FillRecoveryOrLossOfSolvency(PrimaryDataReport data)
        {
            var periods = Home.Instance.PeriodFacade.GetByFinAnalysis(FinAnalysis);
            var recoveryOrLossFactorSolvency = new RecoveryOrLossFactorSolvency();
            data.RecoveryOrLossFactorSolvency = recoveryOrLossFactorSolvency.GetFactor(periods);
            data.UseRecoveryOrLossFactorSolvency = recoveryOrLossFactorSolvency.UseRecoveryOrLossFactorSolvencyModel;
        }

        /// <summary>
        /// Must run after FillInsolvent, which fills CodesOfOKVED. The codes are joined with commas
        /// and sent as an "okveds" request. Only deserialization errors are caught and logged,
        /// leaving OKVED unset; errors from the request itself propagate.
        /// </summary>
        private void FillOkveds(Insolvent insolvent)
        {
            var okveds = insolvent.CodesOfOKVED;
            if (okveds == null)
            {
                _log.Info("При создании ФА не указаны коды оквэд");
                return;
            }
            
            var okvedsArr = okveds.ToArray();
            var okvedsStr = String.Join(",", okvedsArr);

            var request =
                Home.Instance.RequestsFacade.GetRequestByType("okveds", okvedsStr);
            var results = new List<OKVED>();
            try
            {
                var serializer = new JavaScriptSerializer
                {
                    MaxJsonLength = Int32.MaxValue
                };

                results = serializer.Deserialize<List<OKVED>>(request);
                insolvent.OKVED = results;
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка серилизации ОКВЭД {0}", ex.Message);
            }
        }

        /// <summary>
        /// FillCoefficientsAndIndicators runs first, so a prompt and a save can occur before
        /// anything else is filled. FillOkveds must come after FillInsolvent. FillOptions and
        /// FillInsolvent need a non-null Deptor.
        /// </summary>
        public PrimaryDataReport PrepareDataToFAReport ()
        {
            var result = new PrimaryDataReport();
            FillCoefficientsAndIndicators(result.CalculatedParameters);
            FillPeriods(result);
            FillConclusions(result);
            FillOptions(result.Options);
            FillInsolvent(result.Insolvent);
            FillVenue(result.Venue);
            FillTemporaryManager(result.TemporaryManager);
            FillArbitrationCourt(result.ArbitrationCourt);
            FillProperties(result.Properties);
            FillBreakEven(result);
            FillOkveds(result.Insolvent);
            FillRecoveryOrLossOfSolvency(result);
            return result;
        }

        /// <summary>
        /// Dates use the current culture's short date pattern.
        /// </summary>
        private void FillAnalyzedPeriod(AnalyzedPeriod data)
        {
            data.StartDate = FinAnalysis.StartDate.ToShortDateString();
            data.EndDate = FinAnalysis.EndDate.ToShortDateString();
        }

        /// <summary>
        /// Fills a smaller set than the main report: no periods, conclusions, break-even, OKVED
        /// lookup or solvency factor. It still runs FillCoefficientsAndIndicators, so the same
        /// prompt and save can happen.
        /// </summary>
        public DeliberateBankruptcyPrimaryDataReport PrepareDataToDBReport()
        {
            var result = new DeliberateBankruptcyPrimaryDataReport();
            FillOptions(result.Options);
            FillCoefficientsAndIndicators(result.CalculatedParameters);
            FillArbitrationCourt(result.ArbitrationCourt);
            FillTemporaryManager(result.TemporaryManager);
            FillInsolvent(result.Insolvent);
            FillVenue(result.Venue);
            FillAnalyzedPeriod(result.AnalyzedPeriod);
            FillProperties(result.Properties);
            return result;
        }
    }
}
