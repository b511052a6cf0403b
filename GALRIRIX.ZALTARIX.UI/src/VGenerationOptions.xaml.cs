using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Параметры генерации документа финанализа (открывается командой CmdViewGenerationOptions).
    /// </summary>
    public partial class VGenerationOptions : VDialog
    {
        public override string Title
        {
            get { return "Параметры генерации"; }
        }

        public VGenerationOptions()
        {
            InitializeComponent();
        }
    }
}
