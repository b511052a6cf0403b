/*
 * The general-data page of the party dialogs, marked as a creator page. It strips whitespace from
 * OkvedTextBox when that box loses focus.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	public partial class VGeneral
	{
		public override bool IsCreator
		{
			get
			{
				return true;
			}
		}
		
		public VGeneral()
        {
            this.InitializeComponent();
        }

        public void RemoveINNValidationRules()
        {
        }

        private void OkvedTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Runs only when the text has a space. The pattern then removes every whitespace
            // character, so "12 34" becomes "1234".
            if (OkvedTextBox.Text.Contains(" ") && OkvedTextBox.Text != string.Empty)
            {
                var text = OkvedTextBox.Text;
                OkvedTextBox.Text = Regex.Replace(text, @"\s*", "");
            }
        }
	}
}
