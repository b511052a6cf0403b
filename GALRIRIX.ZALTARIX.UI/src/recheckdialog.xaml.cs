/*
 * A confirmation dialog whose Yes and No buttons set DialogResult to true or false. When it is
 * opened with ShowDialog, this closes the window and becomes the call's result. Pressing the left
 * mouse button on the window lets the user drag it.
 */
using System.Windows;
using System.Windows.Input;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика диалогового окна для корректировки формулы
    /// </summary>
    public partial class RecheckDialog
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RecheckDialog()
        {
            InitializeComponent();
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void RecheckDialog_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must run while the left button is down, which is why it is called from this
            // handler.
            DragMove();
        }

    }
}
