/*
 * Shows message boxes captioned with the application's product name: an error box with the
 * exception's message and a Yes/No question.
 */
using System;
using System.Windows.Forms;

namespace GALRIRIX.Common
{
    /// <summary> Сообщения пользователю из WinForms-кода лицензирования </summary>
    internal static class Alert
    {
        public static void ShowErrorBox(Exception error)
        {
            MessageBox.Show(error.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool YesNo(IWin32Window owner, string text)
        {
            // True only when the user picks Yes.
            return MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
