using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using log4net;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика окна информации о программе
    /// </summary>
    public partial class WAbout : Window
    {
        /// <summary>
        /// Версия продукта
        /// </summary>
        public string Version { get { return "Версия " + Home.PRODUCT_VERSION.ToString(4); } }

        /// <summary>
        /// Информация о правообладателе
        /// </summary>
        public string Company { get { return '©' + " " + DateTime.Now.Year + ", «Образцовые системы»"; } }

        /// <summary>
        /// Адрес владельца
        /// </summary>
        public string Address { get { return "000000, г. Примерград, ул. Тестовая, дом 1"; } }

        /// <summary>
        /// Телефон владельца
        /// </summary>
        public string Phones { get { return "+7 (000) 000 00 00, +7 (000) 000 00 01"; } }

        /// <summary>
        /// Признак того, что показывать номер контракта
        /// </summary>
        public bool IsShowContractNumber
        {
            // The contract number is shown exactly when the edition is not TRIAL.
            get { return !IsTrialVersion; }
        }

        /// <summary>
        /// Признак того, что версия программы является пробной
        /// </summary>
        public bool IsTrialVersion
        {
            get
            {
                if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Строка контрактного номера
        /// </summary>
        public string ContractNumber
        {
            get
            {
                // Home.Instance is read on each access, so the text reflects the value at the time
                // the binding reads it.
                return "Договор: " + Home.Instance.ContractNumber;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public WAbout()
        {
            InitializeComponent();

            //иконка
            Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/app-logo.ico"));
            // With the window as its own DataContext, the XAML can bind directly to Version,
            // Company and the other properties declared here.
            DataContext = this;
            KeyUp += WAbout_KeyUp;
        }

        private static ILog _log = LogManager.GetLogger(typeof(WAbout));

        private void WAbout_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Takes the link address exactly as written in the markup and lets the system open
                // it; any exception, including from a sender that is not a Hyperlink, is logged
                // and not rethrown.
                Process.Start((sender as System.Windows.Documents.Hyperlink).NavigateUri.OriginalString);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event as handled stops the window from also navigating to the link
            // itself.
            e.Handled = true;
        }
    }
}
