using System;
using System.Collections.Generic;
using System.Diagnostics;
using log4net;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Класс описывает шаблон документа
    /// </summary>
    public class CDocTemplate : BaseObject, ICustom {

        private const int MAX_NAME_LENGTH = 100;
        private const string CLONE_POSTFIX = " (копия)";

        public const string BLANK_1 = "blanks/blank1.doc";
        public const string BLANK_2 = "blanks/blank2.doc";
        public const string BLANK_3 = "blanks/blank3.doc";
        public const string BLANK_4 = "blanks/blank4.doc";
        public const string BLANK_5 = "blanks/blank5.doc";
        public const string BLANK_6 = "blanks/blank6.doc";
        public const string BLANK_LETTER = "blanks/letter.doc";
        public const string BLANK_BASE = "blanks/base.doc";
        public const string BLANK_BASEL = "blanks/base_landscape.doc";
        public const string EMPTY_DOC = "blanks/empty.doc";

        private static ILog _log = LogManager.GetLogger(typeof(CDocTemplate));

        protected string _name = string.Empty;
        protected bool _isBlank;
        /// <summary>
        /// Initialised from the locale at construction time; a template built before a locale
        /// switch keeps the old default.
        /// </summary>
        protected string _blank = BlankDefault;
        public static Dictionary<string, string> _blankNames = null;

        public static Dictionary<string, string> BlankNamesDict {
            get {
                InitBlankNameDict();
                return _blankNames;
            }
        }

        public static string[] Blanks {
            get {
                return new string[] { BlankDefault, BLANK_BASE, BLANK_BASEL };
            }
        }

        public static string BlankDefault {
            get {
                // The default blank depends on the current locale, so the value can change if the
                // locale changes while the program runs.
                return Locale.Instance.IsRussian ? BLANK_1 : BLANK_LETTER;
            }
        }

        /// <summary>
        /// Человеческое имя шаблона
        /// </summary>
        public virtual string Name {
            set {
                // Trim throws on null, so Name must never be assigned null.
                _name = value.Trim();
            }
            get {
                return _name;
            }
        }

        /// <summary>
        /// Движущая сила шаблона - template filler
        /// </summary>
        public virtual string Engine { get; set; }

        /// <summary>
        /// Не машинное имя, а системный идентификатор, 
        /// по которому движок может работать с шаблоном
        /// </summary>
        public virtual string SysId { get; set; }

        /// <summary>
        /// Физическая форма шаблона
        /// </summary>
        public virtual string Form { get; set; }

        /// <summary>
        /// Пользовательский / системный
        /// </summary>
        public virtual bool IsCustom { get; set; }

        /// <summary>
        /// Может ли шаблон быть повторно клонирован?
        /// </summary>
        public virtual bool IsClonable { get; set; }

        /// <summary>
        /// Является ли шаблон бланком?
        /// </summary>
        public virtual bool IsBlank {
            set {
                OnIsBlank(value);
            }
            get {
                return _isBlank;
            }
        }

        /// <summary>
        /// Имя файла с бланком (если шаблон не бланк)
        /// </summary>
        public virtual string Blank {
            set {
                OnBlank(value);
            }
            get {
                return _blank;
            }
        }

        /// <summary>
        /// Описание шаблона
        /// </summary>
        public virtual string Notes { get; set; }

        /// <summary>
        /// Контрольная сумма файла шаблона
        /// </summary>
        public virtual string Md5sum { get; set; }

        /// <summary>
        /// Список используемых переменных
        /// </summary>
        public virtual string Elems { get; set; }

        /// <summary>
        /// Используется ли шаблон?
        /// </summary>
        public virtual bool IsAvailable { get; set; }

        /// <summary>
        /// Импортировать данные из файла?
        /// </summary>
        public virtual bool ImportFromFile { get; set; }

        /// <summary>
        /// Имя файла, из которого можно восстановить файл шаблона
        /// </summary>
        public virtual string ImportFileName { get; set; }

        /// <summary>
        /// Признак клонированного шаблона
        /// </summary>
        public virtual bool CloneTemplate { get; private set; }

        /// <summary>
        /// Заготовка клонированного шаблона
        /// </summary>
        public virtual CDocTemplate OriginTpl { get; private set; }

        /// <summary>
        /// Равен ли документ шаблону без копии
        /// </summary>
        public virtual bool IsSystemDocWithoutCopy { get; set; }

        /// <summary>
        /// Человеко-читабельное название типа документа
        /// </summary>
        public override string TypeReadable {
            get {
                return GetTypeReadable();
            }
        }

        /// <summary>
        /// Является ли шаблон системным
        /// </summary>
        public virtual bool IsSystem {
            get {
                return !IsCustom;
            }
        }

        /// <summary>
        /// Ипользуется ли бланк
        /// </summary>
        public virtual bool IsUseBlank {
            get {
                return GetIsUseBlank();        
            }
        }

        /// <summary>
        /// Группа, которой принадлежит шаблон
        /// </summary>
        public virtual DocTemplateGroup TemplateGroup {
            // A blank always falls in the Blank group regardless of IsCustom.
            get {
                if (!IsBlank)
                    return IsCustom ? DocTemplateGroup.Custom : DocTemplateGroup.System;
                else 
                    return DocTemplateGroup.Blank;
            }
        }

        /// <summary>
        /// Человеко-читабельный вариант TemplateGroup
        /// </summary>
        public virtual string TemplateGroupReadable {
            get {
                return GetDescription((Enum)TemplateGroup);        
            }
        }

        /// <summary>
        /// Состояние, в котором находится шаблон
        /// </summary>
        public virtual DocTemplateState TemplateState {
            get {
                return GetTemplateState();
            }
        }

        /// <summary>
        /// Человеко-читабельный вариант TemplateState
        /// </summary>
        public virtual string TemplateStateReadable {
            get {
                return GetDescription((Enum)TemplateState);
            }
        }
     
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public CDocTemplate() {
            // New templates default to the Word engine and may be cloned.
            Engine = "WORD_DOC";
            IsClonable = true;
        }

        /// <summary>
        /// Клонирует шаблон документа из указанного шаблона
        /// </summary>
        /// <param name="origin">Шаблон-источник</param>
        public CDocTemplate(CDocTemplate origin) : this() {
            CloneTemplate = true;
            IsCustom = true;
            OriginTpl = origin;
            // The clone gets the origin name plus the copy postfix, formatted to fit within
            // MAX_NAME_LENGTH (100) characters.
            Name = FormatPostfixName(origin.Name, CLONE_POSTFIX, MAX_NAME_LENGTH);
            Notes = origin.Notes;
            // IsBlank is copied before Blank on purpose: OnBlank recomputes IsBlank from the name,
            // so the origin's Blank value settles both fields.
            IsBlank = origin.IsBlank;
            Blank = origin.Blank;
        }
        #endregion

        /// <summary>
        /// Checks are ordered by priority: an unavailable template reports Unavailable even if it
        /// is also a system blank or unclonable.
        /// </summary>
        private DocTemplateState GetTemplateState() {
            if (!IsAvailable) {
                return DocTemplateState.Unavailable;
            }
            if (IsBlank && IsSystem){
                return DocTemplateState.System;
            }
            if (!IsClonable) {
                return DocTemplateState.Unclonable;
            }
            return DocTemplateState.None;
        }

        /// <summary>
        /// Built once and cached, so the key for the default blank is whatever BlankDefault
        /// returned on first access; a later locale switch does not refresh it.
        /// </summary>
        private static void InitBlankNameDict() {
            if (_blankNames == null) {
                _blankNames = new Dictionary<string, string>();
                _blankNames.Add(BlankDefault, "на бланке письма");
                _blankNames.Add(CDocTemplate.BLANK_BASE, "без бланка (портретная ориентация)");
                _blankNames.Add(CDocTemplate.BLANK_BASEL, "без бланка (альбомная ориентация)");
            }
        }

        /// <summary>
        /// Setting IsBlank to true wipes the blank file name, while false leaves whatever name was
        /// stored; both properties are raised because both may have changed.
        /// </summary>
        private void OnIsBlank(bool val) {
            _isBlank = val;
            if (_isBlank == true) {
                _blank = string.Empty;
            }
            OnPropertyChanged("Blank");
            OnPropertyChanged("IsBlank");
        }

        private void OnBlank(string val) {
            // An empty string means the template is itself a blank; any other value clears
            // IsBlank, so setting Blank after IsBlank decides the final pair, as the cloning
            // constructor relies on.
            _isBlank = val.Equals(string.Empty);
            _blank = val;
            OnPropertyChanged("IsBlank");
            OnPropertyChanged("Blank");
        }

        /// <summary>
        /// For the Russian locale any of the six numbered blanks counts as a letterhead; otherwise
        /// only the letter blank does. Blank must not be null here.
        /// </summary>
        private bool GetIsUseBlank() {
            return Locale.Instance.IsRussian ? Blank.Equals(BLANK_1) || Blank.Equals(BLANK_2) || Blank.Equals(BLANK_3) || Blank.Equals(BLANK_4)
                 || Blank.Equals(BLANK_5) || Blank.Equals(BLANK_6) : Blank.Equals(BLANK_LETTER);
        }

        /// <summary>
        /// Вывод информации о документе в лог через middle-priority channel
        /// </summary>
        public virtual void Trace(int level) {
            string sep1 = FmtConsts.GetSep(level + 1);

            _log.Info("");
            _log.InfoFormat("{0} Template '{1}' ('{2}')", FmtConsts.GetSep(level), Name, Engine);
            _log.InfoFormat("{0} form       : {1}", sep1, Form);
            _log.InfoFormat("{0} blank      : {1}", sep1, Blank);
            _log.InfoFormat("{0} sysid      : {1}", sep1, SysId);
            // Three flags printed on one line: custom, clonable, blank.
            _log.InfoFormat("{0} cus|clo|bl : {1:6} | {2:6} | {3:6}", sep1, IsCustom, IsClonable, IsBlank);

            if (!String.IsNullOrEmpty(Notes))
                _log.InfoFormat("{0} desc       : {1}", sep1, Notes);
        }

        /// <summary>
        /// Вывод более подробной информации о документе в лог через middle-priority channel
        /// </summary>
        public virtual void TraceFull(int level) {
            TraceFull(level, false);
        }

        /// <summary>
        /// Вывод подробной информации о документе в лог через middle-priority channel
        /// </summary>
        /// <param name="level">Уровень сообщений</param>
        /// <param name="showiscustom">Показывать формы пользовательских шаблонов</param>
        public virtual void TraceFull(int level, bool showiscustom) {
            // The showiscustom flag is currently not consulted; this writes the same output as
            // Trace.
            Trace(level);
        }

        private string GetTypeReadable() {
            if (IsBlank) {
                return "Бланк";
            } else if (IsCustom) {
                return "Пользовательский документ";
            } else {
                return "Системный документ";
            }
        }

    }
    
}
