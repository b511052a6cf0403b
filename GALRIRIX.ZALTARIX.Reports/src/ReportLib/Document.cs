using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GALRIRIX.ReportLib
{
    /// <summary>
    /// Настройки библиотеки шаблонов: каталог шаблонов, каталог временных файлов, префикс имён
    /// создаваемых документов.
    /// </summary>
    public sealed class Config
    {
        public static readonly Config TheInstance = new Config();

        private Config()
        {
            TplDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates");
            TmpDir = Path.GetTempPath();
            AppPrefix = string.Empty;
        }

        public string TplDir { get; set; }
        public string TmpDir { get; set; }
        public string AppPrefix { get; set; }
    }

    public interface IDocument
    {
        string Name { get; }
    }

    /// <summary>
    /// Документ по шаблону: файл формы, в котором места {{Элемент.Реквизит}} (или
    /// {{Элемент.Дочерний.Реквизит}}) заменяются значениями элементов, заполненных из контекста.
    /// </summary>
    public class Document : IDocument
    {
        protected string _engine;
        protected object _context;
        protected string _name;
        protected string _desc;
        protected string _blank;
        protected string _form;
        protected ArrayList _elemIds = new ArrayList();
        protected ArrayList _elems = new ArrayList();

        /// <summary>Кодировка создаваемого файла.</summary>
        public static Encoding Encoding { get; set; } = Encoding.Default;

        public string Name { get { return _name; } }
        internal object Context { get { return _context; } }
        internal string Form { get { return _form; } }
        internal IEnumerable<Element> Elements { get { return _elems.Cast<Element>(); } }

        /// <summary>Creates the registered element of each id; ids with no registered element are skipped.</summary>
        protected void InitElements()
        {
            foreach (string id in _elemIds)
            {
                Element element = ElementFactory.TheInstance.Create(id);
                if (element != null)
                    _elems.Add(element);
            }
        }
    }

    /// <summary>Параметр шаблона, для которого не зарегистрирован элемент.</summary>
    public class CustomParam
    {
        public CustomParam(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Reads which elements a template form uses. The keys of system templates are kept per SysId
    /// until Reset.
    /// </summary>
    public sealed class DocumentFactory
    {
        public static readonly DocumentFactory TheInstance = new DocumentFactory();

        internal static readonly Regex Placeholder = new Regex(@"\{\{\s*([^{}\s]+?)\s*\}\}");

        private readonly Dictionary<string, List<string>> _keys = new Dictionary<string, List<string>>();

        public void Reset()
        {
            lock (_keys)
                _keys.Clear();
        }

        /// <summary>Element names the form uses (first part of each placeholder), each once, in order of appearance.</summary>
        private static List<string> ScanKeys(string form)
        {
            return Placeholder.Matches(File.ReadAllText(form)).Cast<Match>()
                .Select(m => m.Groups[1].Value.Split('.')[0])
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>The registered elements the form of a system template uses.</summary>
        public static IEnumerable<string> GetDocumentElementKeys(string sysId, string form)
        {
            List<string> keys;
            lock (TheInstance._keys)
            {
                if (string.IsNullOrEmpty(sysId) || !TheInstance._keys.TryGetValue(sysId, out keys))
                {
                    keys = ScanKeys(form);
                    if (!string.IsNullOrEmpty(sysId))
                        TheInstance._keys[sysId] = keys;
                }
            }
            return keys.Where(ElementFactory.TheInstance.IsRegistered).ToList();
        }

        /// <summary>
        /// Splits the keys of the document's form into registered elements and custom parameters;
        /// factory null means ElementFactory.TheInstance.
        /// </summary>
        public static void GetDocumentElementKeys(Document document, ElementFactory factory, out ArrayList elements, out List<CustomParam> customParams)
        {
            factory = factory ?? ElementFactory.TheInstance;
            elements = new ArrayList();
            customParams = new List<CustomParam>();
            foreach (string key in ScanKeys(document.Form))
            {
                if (factory.IsRegistered(key))
                    elements.Add(key);
                else
                    customParams.Add(new CustomParam(key));
            }
        }
    }

    /// <summary>
    /// Создание документа: элементы заполняются из контекста, их значения подставляются в форму,
    /// результат пишется в файл (с расширением формы) и открывается программой этого типа файлов.
    /// </summary>
    public class GenerationController
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(GenerationController));

        private readonly Document _document;
        private readonly bool _print;
        private readonly bool _open;

        /// <param name="document">Документ</param>
        /// <param name="print">Send the file to the printer instead of opening it</param>
        /// <param name="fileName">Output file; empty gives a new file under Config.TmpDir</param>
        /// <param name="open">Open (or print) the file once written</param>
        public GenerationController(IDocument document, bool print, string fileName, bool open)
        {
            _document = (Document)document;
            _print = print;
            _open = open;
            FileName = string.IsNullOrEmpty(fileName) ? TempFileName() : fileName;
        }

        private string FileName { get; set; }

        private string TempFileName()
        {
            string name = Config.TheInstance.AppPrefix + "_" + _document.Name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(Config.TheInstance.TmpDir, name + Path.GetExtension(_document.Form));
        }

        public void Generate()
        {
            foreach (Element element in _document.Elements)
                element.Eval(_document.Context);

            // A placeholder that names no element or attribute stays as it is.
            string text = DocumentFactory.Placeholder.Replace(File.ReadAllText(_document.Form), m =>
            {
                string[] parts = m.Groups[1].Value.Split('.');
                Element element = _document.Elements.FirstOrDefault(e => string.Equals(e.Name, parts[0], StringComparison.OrdinalIgnoreCase));
                string value = element == null || parts.Length < 2 ? null : element.Resolve(parts, 1);
                return value ?? m.Value;
            });

            string dir = Path.GetDirectoryName(Path.GetFullPath(FileName));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FileName, text, Document.Encoding);
            _log.InfoFormat("Документ '{0}' создан: {1}", _document.Name, FileName);

            if (_open)
            {
                try
                {
                    Process.Start(new ProcessStartInfo(FileName) { UseShellExecute = true, Verb = _print ? "print" : string.Empty });
                }
                catch (Exception e)
                {
                    _log.Error(string.Format("Не удалось открыть документ {0}", FileName), e);
                }
            }
        }
    }
}
