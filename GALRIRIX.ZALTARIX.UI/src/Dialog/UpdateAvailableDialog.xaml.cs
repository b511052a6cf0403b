/*
 * Announces an available update. On load, it puts a version number read from the installer file
 * name into the notice text. The update button passes the installer path to the updater singleton,
 * and the hide button closes the window. The main window owns this dialog, and Show is guarded so
 * that each instance opens only once.
 */
using System.IO;
using System.Linq;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI.Dialog
{
    /// <summary>
    /// Логика взаимодействия для UpdateAvailableDialog.xaml
    /// </summary>
    public partial class UpdateAvailableDialog : Window
    {
        private string _pathToInstaller;
        /// <summary>
        /// Set by the first Show call and never cleared.
        /// </summary>
        private bool IsAlreadyShown;
        public UpdateAvailableDialog(string PathToInstaller)
        {
            InitializeComponent();
            _pathToInstaller = PathToInstaller;
            Owner = Application.Current.MainWindow;
            this.Loaded += UpdateAvailableDialog_Loaded;
            btnUpdate.Click += BtnUpdate_Click;
            btnHideNotification.Click += BtnHideNotification_Click;
        }

        private void UpdateAvailableDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Replace changes nothing unless the text contains the literal "{0.0.0}".
            txtNotify.Text = txtNotify.Text.Replace("{0.0.0}", GetVersionNumberFromFileName(_pathToInstaller));
        }

        private void BtnHideNotification_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            FA.License.LicenseOnline.Updater.Updater.Instance.RunUpdate(_pathToInstaller, null);
        }

        /// <summary>
        /// For "app-1.2.3.exe", the name without its extension is "app-1.2.3", and the last part
        /// after splitting on '-' is "1.2.3"; a name with no dash comes back whole.
        /// </summary>
        string GetVersionNumberFromFileName (string PathToInstaller)
        {
            return
               Path.GetFileNameWithoutExtension(PathToInstaller)
                   .Split('-')
                   .Last();
        }

        /// <summary>
        /// This method hides Window.Show rather than overriding it, so a call through a
        /// Window-typed reference skips the once-only guard.
        /// </summary>
        public void Show()
        {
            if (!IsAlreadyShown)
            {
                IsAlreadyShown = true;
                base.Show();
            }
        }
    }
}
