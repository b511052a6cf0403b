/*
 * Imports financial statement values from one or more XML files into the periods of a single
 * financial analysis. Each file path is wrapped in an XmlDoc on first access, and TryToLoad passes
 * every document through LoadDoc, which finds the document node and its balance and profit
 * sections and writes each section in its own transaction. ReadNode walks a section depth-first,
 * FillData turns element names into factor codes through Xml2FactorMapping, using the parent
 * element when a name maps to more than one code, and FillFactor stores each amount attribute in
 * the period of the matching year, scaled between the file's unit and the analysis's unit. The
 * analysis's periods are fetched once and reused for all documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using GALRIRIX.BLL;

namespace GALRIRIX.FA.Interop
{
    public class XmlLoader
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(XmlLoader));
        
        private CFinAnalysis _fin;
        private IList<CPeriod> _periods;
        /// <summary>
        /// Filled lazily by XmlDocuments; stays null until that property is read with a non-empty
        /// file list.
        /// </summary>
        public IList<XmlDoc> _xmlDocuments;

        #region Properties
        /// <summary>
        /// Fetched on first use and cached, so periods added to the analysis afterwards are not
        /// seen by this loader.
        /// </summary>
        private IList<CPeriod> Periods
        {
            get
            {
                if (_periods == null) _periods = Home.Instance.PeriodFacade.GetByFinAnalysis(_fin);
                return _periods;
            }
        }

        /// <summary>
        /// Divisor in FillFactor: 1000 when the analysis is kept in RUR_1K, otherwise 1.
        /// </summary>
        private int MultiplierFa => _fin.FactorUnit != GALRIRIX.BLL.FactorUnits.RUR_1K ? 1 : 1000;
        #endregion

        #region Constructors
        private IList<string> _files = new List<string>();


        public XmlLoader(CFinAnalysis fin, string file)
        {
            _fin = fin;
            _files.Add(file);
        }

        /// <summary>
        /// The caller's list itself is stored, so changes to it before XmlDocuments is first read
        /// are picked up.
        /// </summary>
        public XmlLoader(CFinAnalysis fin, IList<string> files)
        {
            _fin = fin;
            _files = files;

        }
        #endregion

        public IList<XmlDoc> XmlDocuments
        {
            get
            {
                // Returns null when the file list is null or empty, and TryToLoad then throws when
                // it enumerates the result.
                if (_xmlDocuments == null && _files != null && _files.Count > 0)
                {
                    _xmlDocuments = new List<XmlDoc>();
                    foreach (var item in _files)
                    {
                        _xmlDocuments.Add(new XmlDoc(item));
                    }
                }
                return _xmlDocuments;
            }
        }


        #region Data Loading
        public bool TryToLoad()
        {
            var result = false;
            foreach (var item in XmlDocuments)
            {
                // LoadDoc is placed before || so every document is loaded even after one succeeds;
                // the result is true if any document loaded.
                result = LoadDoc(item) || result;
            }
            return result;
        }

        private bool LoadDoc(XmlDoc doc)
        {
            try
            {
                // Names are lower-cased before comparing, so the Russian root and section names
                // match in any letter case.
                if (doc.Document.DocumentElement.Name.ToLower() != "файл") return false;

                var document = doc.Document.DocumentElement
                    .ChildNodes.Cast<System.Xml.XmlNode>()
                    .FirstOrDefault(child => child.Name.ToLower() == "документ");

                if (document == null) return false;

                var balance = document
                    .ChildNodes.Cast<System.Xml.XmlNode>()
                    .FirstOrDefault(child => child.Name.ToLower() == "баланс");

                // Either section may be missing; ReadNode then throws inside BatchUpdate, which
                // rolls back and logs, and LoadDoc still returns true.
                var profit = document
                    .ChildNodes.Cast<System.Xml.XmlNode>()
                    .FirstOrDefault(child => child.Name.ToLower() == "прибуб");

                BatchUpdate(doc, balance);
                BatchUpdate(doc, profit);

                return true;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // Stores the failure on the document so callers can see why that file was not
                // loaded.
                doc.Error = ex;
                return false;
            }
        }

        /// <summary>
        /// Each section gets its own transaction, so the balance can commit while the profit
        /// section rolls back. Failures in single values are caught in FillFactor and do not roll
        /// back; only exceptions escaping ReadNode, such as from FillData's parent lookup, undo the
        /// section.
        /// </summary>
        private void BatchUpdate(XmlDoc doc, System.Xml.XmlNode node)
        {
            try
            {

                Home.Instance.StartEdit();
                Home.Instance.BeginTransaction();
                ReadNode(doc, node);
                Home.Instance.CommitTransaction();
            }
            catch (Exception ex)
            {
                Home.Instance.RollbackTransaction();
                _log.Error(@"Ошибка при сохранении значений", ex);
            }
        }

        /// <summary>
        /// A list rather than a dictionary because some element names repeat with different codes
        /// (ФинВлож, ЗаемСредств, ОценОбяз, ПрочОбяз); FillData separates them by the parent
        /// element, which is why group elements such as ВнеОбА and ОбА are mapped too.
        /// </summary>
        private static readonly List<KeyValuePair<string, CFactorInfo>> Xml2FactorMapping = new List<KeyValuePair<string, CFactorInfo>>
        {
            new KeyValuePair<string, CFactorInfo>("Актив",          CFactorInfo.BalanceValues[FCode.b1600]),
            new KeyValuePair<string, CFactorInfo>("ВнеОбА",         CFactorInfo.BalanceValues[FCode.b1100]),
            new KeyValuePair<string, CFactorInfo>("НематАкт",       CFactorInfo.BalanceValues[FCode.b1110]),
            new KeyValuePair<string, CFactorInfo>("РезИсслед",      CFactorInfo.BalanceValues[FCode.b1120]),
            new KeyValuePair<string, CFactorInfo>("НеМатПоискАкт",  CFactorInfo.BalanceValues[FCode.b1130]),
            new KeyValuePair<string, CFactorInfo>("МатПоискАкт",    CFactorInfo.BalanceValues[FCode.b1140]),
            new KeyValuePair<string, CFactorInfo>("ОснСр",          CFactorInfo.BalanceValues[FCode.b1150]),
            new KeyValuePair<string, CFactorInfo>("ВлМатЦен",       CFactorInfo.BalanceValues[FCode.b1160]),
            new KeyValuePair<string, CFactorInfo>("ФинВлож",        CFactorInfo.BalanceValues[FCode.b1170]),
            new KeyValuePair<string, CFactorInfo>("ОтлНалАкт",      CFactorInfo.BalanceValues[FCode.b1180]),
            new KeyValuePair<string, CFactorInfo>("ПрочВнеОбА",     CFactorInfo.BalanceValues[FCode.b1190]),
            new KeyValuePair<string, CFactorInfo>("ОбА",            CFactorInfo.BalanceValues[FCode.b1200]),
            new KeyValuePair<string, CFactorInfo>("Запасы",         CFactorInfo.BalanceValues[FCode.b1210]),
            new KeyValuePair<string, CFactorInfo>("НДСПриобрЦен",   CFactorInfo.BalanceValues[FCode.b1220]),
            new KeyValuePair<string, CFactorInfo>("ДебЗад",         CFactorInfo.BalanceValues[FCode.b1230]),
            new KeyValuePair<string, CFactorInfo>("ФинВлож",        CFactorInfo.BalanceValues[FCode.b1240]),
            new KeyValuePair<string, CFactorInfo>("ДенежнСр",       CFactorInfo.BalanceValues[FCode.b1250]),
            new KeyValuePair<string, CFactorInfo>("ПрочОбА",        CFactorInfo.BalanceValues[FCode.b1260]),
            new KeyValuePair<string, CFactorInfo>("Пассив",         CFactorInfo.BalanceValues[FCode.b1700]),
            new KeyValuePair<string, CFactorInfo>("КапРез",         CFactorInfo.BalanceValues[FCode.b1300]),
            new KeyValuePair<string, CFactorInfo>("УставКапитал",   CFactorInfo.BalanceValues[FCode.b1310]),
            new KeyValuePair<string, CFactorInfo>("СобствАкции",    CFactorInfo.BalanceValues[FCode.b1320]),
            new KeyValuePair<string, CFactorInfo>("ПереоцВнеОбА",   CFactorInfo.BalanceValues[FCode.b1340]),
            new KeyValuePair<string, CFactorInfo>("ДобКапитал",     CFactorInfo.BalanceValues[FCode.b1350]),
            new KeyValuePair<string, CFactorInfo>("РезКапитал",     CFactorInfo.BalanceValues[FCode.b1360]),
            new KeyValuePair<string, CFactorInfo>("НераспПриб",     CFactorInfo.BalanceValues[FCode.b1370]),
            new KeyValuePair<string, CFactorInfo>("ДолгосрОбяз",    CFactorInfo.BalanceValues[FCode.b1400]),
            new KeyValuePair<string, CFactorInfo>("ЗаемСредств",    CFactorInfo.BalanceValues[FCode.b1410]),
            new KeyValuePair<string, CFactorInfo>("ОтложНалОбяз",   CFactorInfo.BalanceValues[FCode.b1420]),
            new KeyValuePair<string, CFactorInfo>("ОценОбяз",       CFactorInfo.BalanceValues[FCode.b1430]),
            new KeyValuePair<string, CFactorInfo>("ПрочОбяз",       CFactorInfo.BalanceValues[FCode.b1450]),
            new KeyValuePair<string, CFactorInfo>("КраткосрОбяз",   CFactorInfo.BalanceValues[FCode.b1500]),
            new KeyValuePair<string, CFactorInfo>("ЗаемСредств",    CFactorInfo.BalanceValues[FCode.b1510]),
            new KeyValuePair<string, CFactorInfo>("КредитЗадолж",   CFactorInfo.BalanceValues[FCode.b1520]),
            new KeyValuePair<string, CFactorInfo>("ДоходБудущ",     CFactorInfo.BalanceValues[FCode.b1530]),
            new KeyValuePair<string, CFactorInfo>("ОценОбяз",       CFactorInfo.BalanceValues[FCode.b1540]),
            new KeyValuePair<string, CFactorInfo>("ПрочОбяз",       CFactorInfo.BalanceValues[FCode.b1550]),

            new KeyValuePair<string, CFactorInfo>("Выруч",            CFactorInfo.ResultValues[FCode.r2110]),
            new KeyValuePair<string, CFactorInfo>("СебестПрод",       CFactorInfo.ResultValues[FCode.r2120]),
            new KeyValuePair<string, CFactorInfo>("ВаловаяПрибыль",   CFactorInfo.ResultValues[FCode.r2100]),
            new KeyValuePair<string, CFactorInfo>("КомРасход",        CFactorInfo.ResultValues[FCode.r2210]),
            new KeyValuePair<string, CFactorInfo>("УпрРасход",        CFactorInfo.ResultValues[FCode.r2220]),
            new KeyValuePair<string, CFactorInfo>("ПрибПрод",         CFactorInfo.ResultValues[FCode.r2200]),
            new KeyValuePair<string, CFactorInfo>("ДоходОтУчаст",     CFactorInfo.ResultValues[FCode.r2310]),
            new KeyValuePair<string, CFactorInfo>("ПроцПолуч",        CFactorInfo.ResultValues[FCode.r2320]),
            new KeyValuePair<string, CFactorInfo>("ПроцУпл",          CFactorInfo.ResultValues[FCode.r2330]),
            new KeyValuePair<string, CFactorInfo>("ПрочДоход",        CFactorInfo.ResultValues[FCode.r2340]),
            new KeyValuePair<string, CFactorInfo>("ПрочРасход",       CFactorInfo.ResultValues[FCode.r2350]),
            new KeyValuePair<string, CFactorInfo>("ПрибУбДоНал",      CFactorInfo.ResultValues[FCode.r2300]),
            new KeyValuePair<string, CFactorInfo>("ТекНалПриб",       CFactorInfo.ResultValues[FCode.r2410]),
            new KeyValuePair<string, CFactorInfo>("ПостНалОбяз",      CFactorInfo.ResultValues[FCode.r2421]),
            new KeyValuePair<string, CFactorInfo>("ИзмНалОбяз",       CFactorInfo.ResultValues[FCode.r2430]),
            new KeyValuePair<string, CFactorInfo>("ИзмНалАктив",      CFactorInfo.ResultValues[FCode.r2450]),
            new KeyValuePair<string, CFactorInfo>("Прочее",           CFactorInfo.ResultValues[FCode.r2460]),
            new KeyValuePair<string, CFactorInfo>("ЧистПрибУб",       CFactorInfo.ResultValues[FCode.r2400]),
            new KeyValuePair<string, CFactorInfo>("РезПрцВОАНеЧист",  CFactorInfo.ResultValues[FCode.r2510]),
            new KeyValuePair<string, CFactorInfo>("РезПрОпНеЧист",    CFactorInfo.ResultValues[FCode.r2520]),
            new KeyValuePair<string, CFactorInfo>("СовФинРез",        CFactorInfo.ResultValues[FCode.r2500])
        };

        /// <summary>
        /// Recurses into every child, including mapped ones, so mapped elements at any depth are
        /// filled; names are compared exactly here, unlike in LoadDoc.
        /// </summary>
        private void ReadNode(XmlDoc doc, System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlNode childNode in node.ChildNodes)
            {
                // This check guarantees FillData finds at least one match, so its matches[0]
                // cannot fail.
                if (Xml2FactorMapping.Any(x => x.Key == childNode.Name))
                {
                    FillData(doc, childNode);
                }
                ReadNode(doc, childNode);
            }
        }

        private void FillData(XmlDoc doc, System.Xml.XmlNode node)
        {
            if (node == null || node.Attributes == null)
                return;

            var matches = Xml2FactorMapping
                .Where(x => x.Key == node.Name)
                .ToArray();

            var match = matches[0];

            // Among repeated names, the code in the same hundred as the parent's code wins, and
            // the last such code if several do. For code values 1170 and 1240 under a parent whose
            // code is 1200, 1240 / 100 = 12 equals 1200 / 100 = 12, so the second is chosen. A
            // parent whose name is not mapped makes First throw.
            if (matches.Length > 1 && node.ParentNode != null)
            {
                var parent = Xml2FactorMapping.First(x => x.Key == node.ParentNode.Name);

                foreach (var item in matches)
                {
                    if ((int)item.Value.Code / 100 == (int)parent.Value.Code / 100) match = item;
                }
            }

            // Periods are picked by the calendar year of their date relative to the document year;
            // the last one in list order wins within a year, and a missing year gives null, which
            // FillFactor skips.
            var current = Periods.LastOrDefault(x => x.Date.Year == doc.Year);
            var previous = Periods.LastOrDefault(x => x.Date.Year == doc.Year - 1);
            var before = Periods.LastOrDefault(x => x.Date.Year == doc.Year - 2);

            // СумОтч goes to the current year, and СумПрдщ and СумПред both go to the previous
            // year, so when both exist the later write stands; СумПрдшв goes two years back.
            FillFactor(doc, node.Attributes["СумОтч"], current, match.Value.Code);
            FillFactor(doc, node.Attributes["СумПрдщ"], previous, match.Value.Code);
            FillFactor(doc, node.Attributes["СумПред"], previous, match.Value.Code);
            FillFactor(doc, node.Attributes["СумПрдшв"], before, match.Value.Code);
        }

        private void FillFactor(XmlDoc doc, System.Xml.XmlAttribute xmlValue, CPeriod period, FCode code)
        {
            decimal decimalValue;

            // A value is skipped silently when the attribute or period is missing or the text does
            // not parse as a decimal in the current culture.
            if (xmlValue != null && period != null && decimal.TryParse(xmlValue.Value, out decimalValue))
                try
                {
               
                    
                        // Scales from the file's unit to the analysis's unit. If doc.Multiplier1C
                        // is 1000 and the analysis is in RUR_1K, 250 stays 250; if the analysis
                        // uses another unit, it becomes 250000. The call runs without its own
                        // transaction because BatchUpdate already opened one.
                        Home.Instance.FinAnalizFacade.ChangeFactorValueWithoutTransaction(period.FactorValues[code], decimalValue * doc.Multiplier1C / MultiplierFa, false);
                    
                   
                }
                catch (Exception ex)
                {
                    // A failed write, including a code missing from the period's factor values, is
                    // logged and the next value is still processed.
                    _log.Error(@"Ошибка при изменении значения показателя", ex);
                }
            
        }
        #endregion
    }
}
