/*
 * Provides one shared ru-RU culture with currency labels and a way to apply it to the current
 * thread.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Markup;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Язык и культура программы (ru-RU)
    /// </summary>
    public class Locale
    {
        private static readonly Locale _instance = new Locale();
        public static Locale Instance { get { return _instance; } }

        public CultureInfo Culture { get; private set; }

        public Locale()
        {
            Culture = CultureInfo.GetCultureInfo("ru-RU");
        }

        public bool IsRussian { get { return Culture.TwoLetterISOLanguageName == "ru"; } }

        /// <summary>
        /// WPF language built from the same culture, so elements using it format like the thread
        /// culture.
        /// </summary>
        public XmlLanguage Language { get { return XmlLanguage.GetLanguage(Culture.IetfLanguageTag); } }

        public string SymCurrency { get { return "руб."; } }

        public string SymCurrencyThousands { get { return "тыс. руб."; } }

        /// <summary>
        /// Affects only the calling thread; each thread that formats numbers or dates needs its own
        /// call.
        /// </summary>
        public void SetCurThreadUICulture()
        {
            Thread.CurrentThread.CurrentCulture = Culture;
            Thread.CurrentThread.CurrentUICulture = Culture;
        }
    }
}
