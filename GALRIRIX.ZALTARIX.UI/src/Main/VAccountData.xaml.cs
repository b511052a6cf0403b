/*
 * Window for editing account credentials. Its data context is an SAccountData that the State
 * getter creates on first use. The password box is filled from the state when the window opens,
 * and its content is copied back into the state just before saving.
 */
using System;
using System.Windows;
using GALRIRIX.UIBase;
using log4net;

namespace GALRIRIX.ZALTARIX.UI.Main
{
    /// <summary>
    /// Логика взаимодействия для VAccountData.xaml
    /// </summary>
    public partial class VAccountData : Window
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(VAccountData));

        public SAccountData State
        {
            get
            {
                // Creates the state only once, and then returns whatever object is the data
                // context.
                if (DataContext == null)
                    DataContext = new SAccountData();
                return DataContext as SAccountData;
            }
        }

        public VAccountData()
        {
            // This runs before InitializeComponent, so the context already exists while the
            // components are built.
            DataContext = State;
            InitializeComponent();

            txtPasswordDataMart.Password = State.PasswordDatamart;

        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The password box value is copied in by hand here, before Save encodes it.
                State.PasswordDatamart = txtPasswordDataMart.Password;
                State.Save();
                Close();
            }
            catch (Exception ex)
            {
                // Close is skipped on failure, so the window stays open; the error is logged with
                // its stack trace and rethrown.
                _log.ErrorFormat("Ошибка при сохранении учетных данных:{0}", ex.StackTrace);
                throw;
            }
        }
    }
}
