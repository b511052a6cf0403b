/*
 * Code-behind for the page where the registration key is entered, bound to an SApplyKey state. Two
 * handlers fill the state's KeyText: one from clipboard text and one from the whole contents of a
 * chosen file. A failed file load is logged and shown as a warning over the main window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using log4net;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VKeyText.xaml
    /// </summary>
    public partial class VKeyText : VDialog
    {
        public override string Title
        {
            get { return "Введите регистрационный ключ"; }
        }

        public override bool IsScrollable { get { return false; } }

        public VKeyText()
        {
            InitializeComponent();
        }

        private void OnCopyClipboard(object sender, RoutedEventArgs e)
        {
            var data = Clipboard.GetDataObject();
            // Only clipboard content available as text is taken; otherwise KeyText stays as it
            // was.
            if (data.GetDataPresent(DataFormats.Text))
            {
                MyState.KeyText = data.GetData(DataFormats.Text) as string;
            }
        }

        private void OnLoadFromFile(object sender, RoutedEventArgs e)
        {
            try
            {
                var filename = FileDialogs.GetFileNameForOpen(FileDialogTypes.DataFile, "Text files (*.txt)|*.txt|All files (*.*)|*.*", null, false, "txt", @"Выбрать файл для загрузки");
                // An empty or null file name leaves KeyText untouched.
                if (!string.IsNullOrEmpty(filename))
                {
                    var ts = File.OpenText(filename);
                    try {
                        MyState.KeyText = ts.ReadToEnd();
                    } finally {
                        // Closing in finally releases the file handle even when reading throws.
                        ts.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(@"Ошибка загрузки данных из файла", ex);
                Alert.Warning(Application.Current.MainWindow, @"Ошибка загрузки данных из файла");
            }
        }
        private SApplyKey MyState { get { return DataContext as SApplyKey; } }
        private static ILog _log = LogManager.GetLogger(typeof(VKeyText));
    }
}
