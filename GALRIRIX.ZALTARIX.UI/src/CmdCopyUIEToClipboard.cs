/*
 * Implements a plain WPF ICommand for copying a UI element to the clipboard. In this form it is
 * always enabled, and on execution it only shows a message box saying that copying is unavailable
 * in the trial version.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

using log4net;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда копирования UI элемента в буфер обмена
    /// </summary>
    public class CmdCopyUIEToClipboard : ICommand
    {
        private readonly ILog _log = LogManager.GetLogger(typeof (CmdCopyUIEToClipboard));
        

        public CommandBinding Binding
        {
            // Returns a new CommandBinding wrapping this command on every read, so two reads never
            // give the same binding object.
            get { return new CommandBinding(this); }
        }

        #region Члены ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers added to CanExecuteChanged are dropped, so WPF is never told to requery;
            // this matches CanExecute, which returns true for every parameter.
            add {}
            remove {}
        }
       
        private Brush GetBackground(Size size)
        {
            var result = new Border
                             {
                                 Width = size.Width,
                                 Height = size.Height
                             };
            result.BorderBrush = Brushes.Black;
            result.BorderThickness=new Thickness(1);
            result.Background = Brushes.White;
            
            result.Measure(new Size(result.Width, result.Height));
            result.Arrange(new Rect(result.DesiredSize));

            return new VisualBrush(result);
        }

        public void Execute(object parameter)
        {
           MessageBox.Show("В ТРИАЛ ВЕРСИИ ПРОГРАММЫ КОПИРОВАНИЕ НЕДОСТУПНО!");
        }

        #endregion
    }
}
