/*
 * Code-behind and commands for the form that creates a new financial analysis. The view takes its
 * SCreateFA state from DataContext and registers the four date-shift command bindings. On each
 * state change, it makes WPF requery command availability and, when the state asks for it,
 * revalidates the bound fields. CmdSaveFA saves the form's analysis and navigates to its card
 * page. The CmdMoveDate subclasses shift the start or end date by one period using FFinAnaliz
 * boundary helpers and stop before start and end would cross.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using System.ComponentModel;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// Для создания нового финанализа
	/// </summary>
	public partial class VCreateFA : VDialog
	{
		#region Properies

		public SCreateFA MyState
		{
			get { return State as SCreateFA; }
		}

		public override bool IsCreator
		{
			get { return true; }
		}

		#endregion Properies

		#region Commands

		#region Save Command

		/// <summary>
		/// Кнопка создания анализа
		/// </summary>
		public static CmdSaveFA CmdSaveFa = new CmdSaveFA();

		#endregion Save Command

		#region MoveCounterpartyCommands

		/// <summary>
		/// Кнопка двигать влево дату старта
		/// </summary>
		public static CmdMoveDate CmdLeftStartDate = new CmdMoveStartDateToLeft();

		/// <summary>
		/// Кнопка двигать вправо дату старта
		/// </summary>
		public static CmdMoveDate CmdRightStartDate = new CmdMoveStartDateToRight();

		/// <summary>
		/// двигать влево дату финиша
		/// </summary>
		public static CmdMoveDate CmdLeftEndDate = new CmdMoveEndDateToLeft();

		/// <summary>
		/// Кнопка двигать вправо дату окончания
		/// </summary>
		public static CmdMoveDate CmdRightEndDate = new CmdMoveEndDateToRight();

		#endregion MoveCounterpartyCommands

		#endregion Commands

		#region Constructors

		public VCreateFA()
		{
			InitializeComponent();

			// Both DataContextChanged and Loaded refresh the state link, since the DataContext may
			// arrive before or after loading.
			DataContextChanged += VCreateFA_DataContextChanged ;
			Unloaded += VCreateFA_Unloaded;
			// The command instances are static and shared; each view adds their bindings to its
			// own CommandBindings so the buttons route through it.
			CommandBindings.Add(CmdLeftStartDate.Binding);
			CommandBindings.Add(CmdRightStartDate.Binding);
			CommandBindings.Add(CmdLeftEndDate.Binding);
			CommandBindings.Add(CmdRightEndDate.Binding);
			Loaded += VCreateFA_Loaded;
		}

		private void VCreateFA_Loaded(object sender, RoutedEventArgs e)
		{
			// Focuses the name box and links the state once the visual tree exists.
			SName.Focus();
			SaveState();
		}

		/// <summary>
		/// Дает ссылку на стейт
		/// </summary>
		private void  SaveState()
		{
			State = DataContext as IState;
			var state = State as SCreateFA;
			var _Counterparty = Interopt.Services.Master.MasterScriptingContext.Counterparty;
			// The name is copied and the handler attached only for a new analysis. The handler is
			// removed before being added because this runs on load, on DataContext change and from
			// the handler itself, and would otherwise stack duplicates.
			if (state != null && state.IsNewFA)
			{
				SName.Text = state.SName;
				if (state != null)
				{
					state.PropertyChanged -= VCreateFA_PropertyChanged;
					state.PropertyChanged += VCreateFA_PropertyChanged;
				}
			}
		}

		void VCreateFA_Unloaded(object sender, RoutedEventArgs e)
		{
			// Detaches the handler so the state stops referencing the unloaded view.
			if (State is SCreateFA)
				(State as SCreateFA).PropertyChanged -= VCreateFA_PropertyChanged;
		}
		
		/// <summary>
		/// Текущий стейт
		/// </summary>
		void VCreateFA_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
			SaveState();
		}

		void VCreateFA_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			//запуск перерасчета, в случае если изменились свойства . обязательно вызывем метод перерасчета
			CommandManager.InvalidateRequerySuggested();

			// проверяем на "кастомный" мод для валидации
			if (MyState.NeedValidate)
			{
				// AllValidated is reset to true before validation runs; sources are then pushed
				// again and SaveState re-links the handler.
				MyState.AllValidated = true;
				CheckValidation();
				Validator.UpdateBindingSources(this);
				SaveState();
			}
		}

		/// <summary>
		/// Проверка доступности полей
		/// </summary>
		public void CheckValidation()
		{
			// Pushes pending control values into the state first, so validation sees the current
			// input.
			Validator.UpdateBindingSources(this);
			Validator.ValidateBindings(this);
		}

		#endregion Constructors

		void UIElement_OnKeyDown( object sender, System.Windows.Input.KeyEventArgs e )
		{
		}

	}

	/// <summary>
	/// Команда для cоздания финанализа
	/// </summary>
	public class CmdSaveFA : MainCommand
	{
		#region Constructors

		public CmdSaveFA()
			: base("Сохранить финансовый анализ", "CmdSaveFA", typeof(WMain))
		{
		}

		#endregion Constructors

		#region Overrides

		public override void CanExecute( object sender, CanExecuteRoutedEventArgs e )
		{
			// Enabled only when the sender's state is SFinAnaliz and its creation form has no
			// errors; the view's change handler requeries this after each state change.
			var s = MyState< SFinAnaliz>( sender );
			e.CanExecute = ( s != null && s.SCreateFA != null && !s.SCreateFA.HasError );
		}

		public override void Executed( object sender, ExecutedRoutedEventArgs e )
		{
			// After saving, the Id of the saved analysis goes into FinAnalysisArgs for the card
			// page; the context must be set before GoPage executes.
			AppCursor.SetWait();
			var state = MyState<SFinAnaliz>(sender).SCreateFA;
			Home.Instance.FinAnalizFacade.Save(state.ObjectForEdit);
			MainCommands.GoPage.Context = new CmdGoPageContext(
						Navigation.FinAnalizCard,
						new FinAnalysisArgs(state.ObjectForEdit.Id));
			MainCommands.GoPage.Execute(null, null);
			NavigationCommands.Refresh.Execute( null, null );
		}

		#endregion Overrides
	}

	#region SMoveCounterparty

	/// <summary>
	/// Базовая команда сдвига даты
	/// </summary>
	public abstract class CmdMoveDate : MainCommand
	{
		#region Overrides

		public override void CanExecute( object sender, CanExecuteRoutedEventArgs e )
		{
			// Commands expect the SCreateFA state as parameter; any other parameter disables the
			// button.
			var state = e.Parameter as SCreateFA;
			e.CanExecute = state != null;
		}

		public override void Executed( object sender, ExecutedRoutedEventArgs e )
		{
			MoveDate(e.Parameter as SCreateFA);
		}

		#endregion Overrides

		protected abstract void MoveDate( SCreateFA state );
	}

	/// <summary>
	/// Кнопка двигания даты назад
	/// </summary>
	public class CmdMoveStartDateToLeft : CmdMoveDate
	{
		#region Overrides

		protected override void MoveDate( SCreateFA state )
		{
			// A mid-period StartDate snaps to its period start; one already at the start steps
			// back a day and takes that day's period start, moving one whole period earlier.
			DateTime TempSD = FFinAnaliz.GetStartPeriodDate(state.StartDate, state.Step);

			state.StartDate = state.StartDate != TempSD.Date ? TempSD :
				FFinAnaliz.GetStartPeriodDate(TempSD.AddDays(-1), state.Step);
		}

		#endregion Overrides
	}

	/// <summary>
	/// Кнопка двигания даты вперед
	/// </summary>
	public class CmdMoveStartDateToRight : CmdMoveDate
	{
		#region Overrides

		protected override void MoveDate( SCreateFA state )
		{

			DateTime TempSD = FFinAnaliz.GetEndPeriodDate(state.StartDate, state.Step, false);

			//если дата начала — первое января, конец периода считается иначе
			if (state.StartDate.Month == 1)
			{
				if (state.StartDate.Day == 1)
				{
			           TempSD = FFinAnaliz.GetEndPeriodDate(state.StartDate, state.Step,true);
				}
			}
			// The start moves to the day after its period's end unless that end equals EndDate, so
			// at least the final period remains.
			if (TempSD != state.EndDate)
				state.StartDate = TempSD.AddDays(1);
		}

		#endregion Overrides
	}

	/// <summary>
	/// Кнопка двигания даты окончания назад
	/// </summary>
	public class CmdMoveEndDateToLeft : CmdMoveDate
	{
		#region Overrides

		protected override void MoveDate( SCreateFA state )
		{
			// EndDate moves to the day before its period's start, into the previous period, unless
			// that period begins at StartDate.
			DateTime TempSD = FFinAnaliz.GetStartPeriodDate(state.EndDate, state.Step);
			if (TempSD != state.StartDate)
				state.EndDate = TempSD.AddDays(-1);
		}

		#endregion Overrides
	}

	/// <summary>
	/// Кнопка двигания даты окончания вперед
	/// </summary>
	public class CmdMoveEndDateToRight : CmdMoveDate
	{
		#region Overrides

		protected override void MoveDate( SCreateFA state )
		{
			// A mid-period EndDate snaps to its period end; one already at the end steps forward a
			// day and takes the next period's end.
			DateTime TempSD = FFinAnaliz.GetEndPeriodDate(state.EndDate, state.Step, true);
			state.EndDate = state.EndDate != TempSD.Date ? TempSD :
				FFinAnaliz.GetEndPeriodDate(TempSD.AddDays(1), state.Step, true);
		}

		#endregion Overrides
	}

	#endregion
}
