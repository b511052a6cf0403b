/*
 * A dialog over an SConclusionTwo state whose code-behind handles only text input from the element
 * wired to OutputPreviewTextInput.
 */
using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика для conclusiontwo.xaml
    /// </summary>
    public partial class ConclusionTwo : VDialog
    {
        public ConclusionTwo()
        {
            InitializeComponent();
        }

        private void OutputPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SConclusionTwo state = DataContext as SConclusionTwo;

            // Input that comes before the data is loaded, or under another DataContext type,
            // changes nothing; otherwise typing switches RecoveryProcedure to YourVariant.
            if (state != null && IsLoadedData)
            {
                state.RecoveryProcedure = FRecoveryProcedure.YourVariant;
            }
        }
    }
}
