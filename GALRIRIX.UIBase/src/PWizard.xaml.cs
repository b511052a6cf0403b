/*
 * A wizard page that hosts one VDialog and returns a WizardResult through WPF page-function
 * navigation. Most state properties pass through to the hosted dialog, while OneWay, NoCancel and
 * the SWizard object are fixed by the constructor. SaveResult ends the wizard with Finished when
 * this page has no next page, is marked last in the wizard state, or has a dialog that allows
 * finishing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;


namespace GALRIRIX.UIBase
{
	/// <summary>
	/// Interaction logic for PWizard.xaml
	/// </summary>
	public partial class PWizard : PageFunction<WizardResult>
	{
		private VDialog _dialog;

		public PWizard NextPage { get; set; }

		public object WizardData
		{
			get { return DataContext; }
			set { DataContext = value; }
		}

		public virtual SWizard WizardState { get; private set; }

		public virtual VDialog Dialog
		{
			get { return _dialog; }
		}

		public virtual string PageTitle
		{
			get { return _dialog.Title; }
		}

		public virtual bool IsValid
		{
			get { return _dialog.IsValid; }
		}

		public virtual string Error
		{
			get { return _dialog.Error; }
		}

		public virtual bool IsBusy
		{
			get { return _dialog.IsBusy; }
		}

		public virtual bool IsScrollable
		{
			get { return _dialog.IsScrollable; }
		}

		public virtual bool OneWay { get; private set; }

		public virtual bool NoCancel { get; private set; }

		public virtual bool IsCanFinish
		{
			get { return (_dialog != null) && _dialog.IsCanFinish; }
		}

		public virtual bool IsCancelOnLast
		{
			get { return (_dialog != null) && _dialog.IsCancelOnLast; }
		}

		public virtual bool CanShowFinishButton
		{
			get { return _dialog.CanShowFinishButton; }
		}

		public PWizard(VDialog dialog, bool oneway, bool nocancel, SWizard wizardstate)
			: base()
		{
			InitializeComponent();
			_dialog = dialog;
			// The margin and stretch settings make the dialog fill the page's content panel with a
			// border of 10 units.
			_dialog.Margin = new Thickness(10);
			_dialog.HorizontalAlignment = HorizontalAlignment.Stretch;
			_dialog.VerticalAlignment = VerticalAlignment.Stretch;
			OneWay = oneway;
			NoCancel = nocancel;
			WizardState = wizardstate;
			_Content.Children.Add(_dialog);
			// KeepAlive keeps this page instance, with its dialog and entered values, when the
			// user navigates back to it.
			this.KeepAlive = true;
		}

		public PWizard(VDialog dialog, bool oneway, SWizard wizardstate)
			: this(dialog, oneway, false, wizardstate)
		{
		}

		public PWizard(VDialog dialog, SWizard wizardstate)
			: this(dialog, false, false, wizardstate)
		{
		}

		public void CancelBatch()
		{
			_dialog.CancelBatch();
		}

		/// <summary>
		/// Passes a child page's return up unchanged, so a Finished result from a later page
		/// reaches whoever started this page.
		/// </summary>
		public void WizardPage_Return(object sender, ReturnEventArgs<WizardResult> e)
		{
			OnReturn(e);
		}

		public virtual void SaveAfterClose()
		{
			_dialog.SaveAfterClose();
		}

		public virtual void SaveResult()
		{
			// For example, a middle page whose dialog keeps VDialog's default IsCanFinish of true
			// finishes here; navigation to NextPage continues only if the dialog overrides
			// IsCanFinish to false.
			if ((NextPage == null) || (WizardState.IsLastPage) || IsCanFinish)
				OnReturn(new ReturnEventArgs<WizardResult>(WizardResult.Finished));
		}

		public void SetIsLastPage(bool islast)
		{
			// Writes into the SWizard object given at construction.
			WizardState.IsLastPage = islast;
		}
	}
}
