/*
 * Code-behind for the page that saves the registration request text held by an SCreateRequest
 * state. OnSaveFile asks for a target file, passing the Personal special folder to the dialog, and
 * writes the whole request text to it. Any failure is logged and reported as a warning over the
 * main window. The page turns off scrolling and returns IsCancelOnLast false.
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
    /// Логика взаимодействия для VRequestText.xaml
    /// </summary>
    public partial class VRequestText : VDialog
    {
        private SCreateRequest MyState { get { return DataContext as SCreateRequest; } }

        public override string Title
        {
            get { return "Сохранение запроса на регистрацию"; }
        }

        public override bool IsScrollable { get { return false; } }

        public override bool IsCancelOnLast { get { return false; } }

        public VRequestText()
        {
            InitializeComponent();
        }

        private void OnSaveFile(object sender, RoutedEventArgs e)
        {
            try
            {
                var filename = FileDialogs.GetFileNameForSave(FileDialogTypes.DataFile, "Запрос на регистрацию", "Text files (*.txt)|*.txt|All files (*.*)|*.*", "txt", "Укажите имя файла c запросом на регистриацию", Environment.GetFolderPath(Environment.SpecialFolder.Personal), false);

                // Nothing is written when no file name comes back or the request text is empty, so
                // no empty file is created.
                if (!string.IsNullOrEmpty(filename) && !string.IsNullOrEmpty(MyState.RequestText))
                {
                    var ts = File.CreateText(filename);
                    try
                    {
                        ts.Write(MyState.RequestText);
                    }
                    finally
                    {
                        // Closing in finally flushes and releases the file even if Write throws.
                        ts.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(@"Ошибка создания запроса на регистрицию", ex);
                Alert.Warning(Application.Current.MainWindow, @"Произошла ошибка создания запроса на регистрацию");
            }
        }

        private static ILog _log = LogManager.GetLogger(typeof(VKeyText));
    }
}
