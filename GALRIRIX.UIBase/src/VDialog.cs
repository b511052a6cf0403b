/*
 * Base control for dialog content hosted by WDialog or PWizard. It supplies default answers to the
 * validity, busy, scrolling and finish queries those hosts read, and subclasses override them. On
 * Loaded it starts a one-millisecond timer whose single tick pushes binding values to their
 * sources and validates them. It also asks a creator state to build a new object when IsCreator is
 * overridden to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

namespace GALRIRIX.UIBase
{
	public class VDialog : VBase
	{
		private DispatcherTimer _ValidationTimer = new DispatcherTimer();
		private string _Title = "Редактирование свойств";

		#region properties

		public virtual string Title
		{
			get { return _Title; }
			set { _Title = value; }
		}

		public virtual bool IsValid
		{
			get
			{
				// Runs Validator over this control's bindings on each read, so the result follows
				// the current input.
				return Validator.ValidateBindings(this);
			}
		}

		public virtual string Error
		{
			get { return ""; }
		}

		public virtual bool IsBusy
		{
			get { return false; }
		}

		public virtual bool IsCreator
		{
			get { return false; }
		}

		/// <summary>
		/// Null when DataContext does not implement ISCreator, for example when no state is set.
		/// </summary>
		private ISCreator CreatorState
		{
			get { return DataContext as ISCreator; }
		}

		public Window Container
		{
			get { return WPFParentFinder.TryFindParent<Window>(this); }
		}

		public virtual bool IsScrollable
		{
			get { return true; }
		}

		public virtual bool IsCanFinish
		{
			get { return true; }
		}

		public virtual bool IsCancelOnLast
		{
			get { return true; }
		}

		public virtual bool CanShowFinishButton
		{
			get { return true; }
		}

		public bool IsLoadedData
		{
			get { return _IsLoadedData; }
			set
			{
				_IsLoadedData = value;
				OnPropertyChanged("IsLoadedData");
			}
		}

		private bool _IsLoadedData = false;

		#endregion properties

		public VDialog()
			: base()
		{
			this.Loaded += VDialog_Loaded;
			_ValidationTimer.Tick += _ValidationTimer_Tick;
			// A 1 ms interval defers validation to a later dispatcher pass rather than running it
			// inside Loaded.
			_ValidationTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
		}

		void VDialog_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (((bool)e.NewValue) == true)
				Validator.UpdateBindingSources(this);
		}

		#region DEFAULT CLASS METHODS

		/// <summary>
		/// Определить обработку окончания загрузки
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void VDialog_Loaded(object sender, RoutedEventArgs e)
		{
			_ValidationTimer.Start();

			// CreateNewObject runs before IsLoadedData turns true, so bindings watching
			// IsLoadedData see the new object.
			if (IsCreator && CreatorState != null) //режим для создания новых объектов
				CreatorState.CreateNewObject();
			IsLoadedData = true;
		}

		public virtual void CancelBatch()
		{
		}

		public virtual void SaveAfterClose()
		{
		} 

		#endregion DEFAULT CLASS METHODS

		private void _ValidationTimer_Tick(object sender, EventArgs e)
		{
			Validator.UpdateBindingSources(this);
			Validator.ValidateBindings(this);
			// Stopping after one tick makes validation run once per Loaded; a later Loaded starts
			// the timer again.
			_ValidationTimer.Stop();
		}
	}
}
