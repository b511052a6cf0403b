/*
 * Shows the notice for a user who has no access to deals export. The constructor takes the current
 * e-mail from the ExportDeals service and writes a sentence into InstructionText, with the program
 * name and the e-mail in bold. Hyperlinks in the window open their target in the default browser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Export;

namespace GALRIRIX.ZALTARIX.UI.Datamart.View
{
    /// <summary>
    /// Окно, которое открывается, если управляющий не имеет доступа к экспорту сделок
    /// </summary>
    public partial class DealsExportNoAccess
    {
        private readonly DatamartExportDeals _datamartExportDeals = new DatamartController().ExportDealsService;

        public DealsExportNoAccess()
        {
            InitializeComponent();

            var email = _datamartExportDeals.GetCurrentEmail();

            InstructionText.Inlines.Clear();
            InstructionText.Inlines.Add("Для отправки информации по сделкам на витрину данных программы ");
            
            InstructionText.Inlines.Add(new Run("\"Помощник арбитражного управляющего\" ") { FontWeight = FontWeights.Bold });
            InstructionText.Inlines.Add("арбитражный управляющий, по процедуре которого производится экспорт, должен предоставить вам доступ к Витрине, для вашего e-mail ");
            InstructionText.Inlines.Add(new Run(email) { FontWeight = FontWeights.Bold });
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The absolute URI is started as a shell process, which opens web addresses in the
            // default browser. Setting Handled stops any further navigation handling.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
