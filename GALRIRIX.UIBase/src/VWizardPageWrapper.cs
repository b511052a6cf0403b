/*
 * Immutable description of one wizard page: its dialog plus the one-way and no-cancel flags that
 * SWizard reads when building pages.
 */
namespace GALRIRIX.UIBase {
    public class VWizardPageWrapper {

        public VDialog Dialog { get; private set; }

        public bool OneWay { get; private set; }

        public bool NoCancel { get; private set; }


        public VWizardPageWrapper(VDialog dialog, bool oneway, bool nocancel) {
            Dialog = dialog;
            OneWay = oneway;
            NoCancel = nocancel;
        }

        /// <summary>
        /// NoCancel defaults to false.
        /// </summary>
        public VWizardPageWrapper(VDialog dialog, bool oneway)
            : this(dialog, oneway, false) {
        }
    }
}
