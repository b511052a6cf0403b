/*
 * A dialog over an SConclusionThree state whose code-behind handles only text input from the
 * element wired to OutputPreviewTextInput.
 */
using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика для conclusionthree.xaml
    /// </summary>
    public partial class ConclusionThree : VDialog
    {
        public ConclusionThree():base()
        {
            InitializeComponent();
        }

        private void OutputPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SConclusionThree state = DataContext as SConclusionThree;

            // Input that comes before the data is loaded, or under another DataContext type,
            // changes nothing; otherwise typing switches PayExpenses to YourVariant.
            if (state != null && IsLoadedData)
            {
                state.PayExpenses = FYesNo.YourVariant;
            }
        }
    }
}
