/*
 * A dialog over an SConclusionOne state whose code-behind handles only text input from the element
 * wired to OutputPreviewTextInput.
 */
using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика для conclusionone.xaml
    /// </summary>
    public partial class ConclusionOne : VDialog
    {
        public ConclusionOne():base()
        {
            InitializeComponent();
        }

        private void OutputPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SConclusionOne state = DataContext as SConclusionOne;

            // Input that comes before the data is loaded, or under another DataContext type,
            // changes nothing; otherwise typing switches AvailablePayment to YourVariant.
            if (state != null && IsLoadedData)
            {
                state.AvailablePayment = FYesNo.YourVariant;
            }
        }
    }
}
