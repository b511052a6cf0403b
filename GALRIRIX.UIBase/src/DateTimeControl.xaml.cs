/*
 * A date-and-time editor that keeps a nullable DateTime dependency value in step with a date
 * picker and hour and minute text boxes. Whenever Value changes, UpdateDataContext builds a new
 * DateTimeWrapper from it and gives that single object to all three inner controls. The
 * ValueChanged routed event then bubbles up. In the other direction, choosing a date or leaving
 * the hour or minute box calls UpdateValue, which reads the combined moment back out of that
 * shared wrapper. IsRequired adds or removes a required-value rule on the picker's SelectedDate
 * binding, and MinDate and MaxDate push limits into a DateRule on this control's Tag binding.
 */
#region Using Directives
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GALRIRIX.UIBase.Controls;
using log4net;
#endregion


namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Interaction logic for DateTimeControl.xaml
    /// </summary>
    public partial class DateTimeControl : UserControl
    {
        /// <summary>
        /// Логгер
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(DateTimeControl));

        /// <summary>
        /// The change callback rebuilds the picker's validation rules as soon as IsRequired is
        /// toggled.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(bool), typeof(DateTimeControl),
                new FrameworkPropertyMetadata(IsRequiredChanged));

        /// <summary>
        /// Binds two-way by default, so a plain markup binding writes user edits back to its
        /// source. Journal keeps the value in the navigation journal.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
             DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeControl), 
             new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, 
                 new PropertyChangedCallback(OnValueChanged)));
        
        /// <summary>
        /// Setting this dependency property goes through OnMinDateChanged, which copies the value
        /// into the MinDate auto-property below and into the date rule.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register("MinDate", typeof(DateTime?), typeof(DateTimeControl), 
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMinDateChanged)));
       
        public static readonly DependencyProperty MaxDateProperty =
            DependencyProperty.Register("MaxDate", typeof(DateTime?), typeof(DateTimeControl), 
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnMaxDateChanged)));
       
        /// <summary>
        /// Bubbles, so containers can listen for edits from any DateTimeControl beneath them.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateTimeControl));

        /// <summary>
        /// Использовать дату и время или только дату.
        /// </summary>
        public bool EnableTime
        {
            get
            {
                return _enableTime;
            }
            set
            {
                _enableTime = value;
                // The panel is rearranged right away, so toggling EnableTime after load shows or
                // hides the time boxes at once.
                UpdateControl();
            }
        }

        private bool _enableTime = true;

        /// <summary>
        /// With time enabled and the time box missing, the panel is cleared and refilled so
        /// TimeControl always comes before DateCtrl. With time disabled, only TimeControl is
        /// removed and the date picker stays.
        /// </summary>
        private void UpdateControl()
        {
            if (EnableTime)
            {
                if (Panel.Children.IndexOf(TimeControl) == -1)
                {
                    Panel.Children.Clear();
                    Panel.Children.Add(TimeControl);
                    Panel.Children.Add(DateCtrl);
                }
            }
            else
            {
                if (Panel.Children.IndexOf(TimeControl) != -1)
                {
                    Panel.Children.Remove(TimeControl);
                }
            }
        }

        /// <summary>
        /// Контрол выбора даты. Для работы с режимом только дата.
        /// </summary>
        public DatePicker DatePicker
        {
            get
            {
                return DateCtrl;
            }
        }

        /// <summary>
        /// Обязательное значение
        /// </summary>
        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        /// <summary>
        /// Значение
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set
            {
                // Only a value that differs from the current one is written.
                if (value != Value) 
                {
                    SetValue(ValueProperty, value);
                }
            }
        }
       
        /// <summary>
        /// Минимальная дата
        /// </summary>
        public DateTime? MinDate { get; set; }
        /// <summary>
        /// Максимальная дата
        /// </summary>
        public DateTime? MaxDate { get; set; }

        /// <summary>
        /// Событие изменения значения
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
      
        /// <summary>
        /// Created the first time IsRequired becomes true and then reused, so the same instance can
        /// be found with Contains and removed later.
        /// </summary>
        private ValidationRule _rule = null;

        /// <summary>
        /// Инициализация контрола.
        /// </summary>
        public DateTimeControl()
        {
            // Must run before anything touches DateCtrl, Panel or the hour and minute boxes.
            InitializeComponent();
        }

        private static void IsRequiredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DateTimeControl).UpdateRules();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The wrapper is rebuilt before ValueChanged is raised, so listeners see inner
            // controls that already show the new moment.
            var updater = d as DateTimeControl;
            updater.UpdateDataContext();
            updater.OnValueChanged();
        }

        /// <summary>
        /// Acts only when this control's Tag is bound and that binding carries a DateRule. A null
        /// minimum leaves the rule's limit as it was. If Value is empty but the picker still shows
        /// a day on or after the new minimum, that day is adopted as Value.
        /// </summary>
        private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var updater = d as DateTimeControl;
            updater.MinDate = (DateTime?)e.NewValue;

            var builder = updater.GetBindingExpression(TagProperty);
            if (builder == null) return;

            if (updater.MinDate == null) return;

            // The first DateRule in the Tag binding's rules receives the limit. Any other rules
            // are left alone.
            var dateRule = builder.ParentBinding.ValidationRules.FirstOrDefault(r => r is DateRule) as DateRule;
            if (dateRule == null) return;

            dateRule.MinValue = updater.MinDate.Value;
            Validator.UpdateBindingSources(updater);

            if (updater.Value == null)
            {
                // For example, if the picker shows a day before the new MinDate, Value stays null.
                if (updater.DateCtrl.SelectedDate != null && updater.MinDate <= updater.DateCtrl.SelectedDate)
                {
                    updater.Value = updater.DateCtrl.SelectedDate;
                }
            }
        }

        /// <summary>
        /// Mirrors OnMinDateChanged for the upper limit. It sets MaxValue and adopts the picker's
        /// day only if that day is not after MaxDate.
        /// </summary>
        private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var updater = d as DateTimeControl;
            updater.MaxDate = (DateTime?)e.NewValue;

            var builder = updater.GetBindingExpression(TagProperty);
            if (builder == null) return;

            if (updater.MaxDate == null) return;

            var dateRule = builder.ParentBinding.ValidationRules.FirstOrDefault(r => r is DateRule) as DateRule;
            if (dateRule == null) return;

            dateRule.MaxValue = updater.MaxDate.Value;
            Validator.UpdateBindingSources(updater);

            if (updater.Value == null)
            {
                if (updater.DateCtrl.SelectedDate != null && updater.MaxDate >= updater.DateCtrl.SelectedDate)
                {
                    updater.Value = updater.DateCtrl.SelectedDate;
                }
            }
        }

        /// <summary>
        /// Выбрасываем стандартное событие для бинда.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // Raised on this control, so handlers attached through ValueChanged here or on
            // ancestors receive it.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ValueChangedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// If the picker has text or validation passes, Value is rebuilt from the shared wrapper,
        /// where a missing hour or minute counts as zero. If the text is empty and validation
        /// fails, Value is cleared.
        /// </summary>
        private void UpdateValue()
        {
            if (!String.IsNullOrEmpty(DateCtrl.Text) || IsValid)
            {
                // Relies on UpdateDataContext having already placed a DateTimeWrapper in
                // DateCtrl.DataContext, which happens on load and on each Value change.
                Value = (DateCtrl.DataContext as DateTimeWrapper).GetDateTime();
            }
            else if (String.IsNullOrEmpty(DateCtrl.Text))
            {
                Value = null;
            }
        }

        /// <summary>
        /// Adds the required rule only when it is absent, so setting IsRequired to true twice does
        /// not duplicate it. If SelectedDate is not bound, no rule changes are made, but
        /// revalidation still runs.
        /// </summary>
        private void UpdateRules()
        {
            var builder = DateCtrl.GetBindingExpression(DatePicker.SelectedDateProperty);
            if (builder != null)
            {
                if (IsRequired)
                {
                    if (_rule == null)
                    {
                        // ValidatesOnTargetUpdated makes the rule also run when the source pushes
                        // a value into the picker, so an empty required field is flagged right
                        // after load, not only after an edit.
                        _rule = new RequiredRule() { ErrorMessage = "Поле не может быть пустым!", ValidatesOnTargetUpdated = true };
                    }
                    if (!builder.ParentBinding.ValidationRules.Contains(_rule))
                    {
                        builder.ParentBinding.ValidationRules.Add(_rule);
                    }
                }
                else
                {
                    if (builder.ParentBinding.ValidationRules.Contains(_rule))
                    {
                        builder.ParentBinding.ValidationRules.Remove(_rule);
                    }
                }
            }

            Validator.UpdateBindingSources(DateCtrl);
        }

        private void DateCtrl_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateValue();
        }

        private void Minute_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Hour_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the wrapper and raises ValueChanged so listeners get the initial value. The
        /// template's text box then gets the picker's context menu and a KeyDown handler.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Value = (DateTime?)GetValue(ValueProperty);
            UpdateDataContext();
            OnValueChanged();
            if (DatePickerTB != null)
            {
                DatePickerTB.ContextMenu = DateCtrl.ContextMenu;
                // The final true registers the handler for events already marked handled, so
                // Return presses the text box consumed still reach HandleHandledKeyDown.
                DatePickerTB.AddHandler(KeyDownEvent, new RoutedEventHandler(HandleHandledKeyDown), true);
            }
        }

        /// <summary>
        /// Looks up the PART_TextBox template part lazily and caches it once found. While the
        /// template is not applied, the lookup gives null and is tried again on the next access.
        /// </summary>
        private DatePickerTextBox DatePickerTB
        {
            get { return (_DatePickerTB) 
                 ??(this._DatePickerTB = DateCtrl.Template.FindName("PART_TextBox", DateCtrl) as DatePickerTextBox); }
        }

        private DatePickerTextBox _DatePickerTB;

        private void RemoveWatermark()
        {
            var pi = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.Instance | BindingFlags.NonPublic);
            if (pi != null && DatePickerTB != null)
            {
                pi.SetValue(DatePickerTB, string.Empty, null);
            }
        }

        /// <summary>
        /// Перезапись данных в контроле.
        /// </summary>
        public void UpdateDataContext()
        {
            // One wrapper instance is shared, so changes made in the picker and in the hour and
            // minute boxes land in the same object that UpdateValue reads.
            DateTimeWrapper data = new DateTimeWrapper(Value);
            DateCtrl.DataContext = data;
            MinuteText.DataContext = data;
            HourText.DataContext = data;
            // The calendar opens on the day of Value, or on today when Value is empty.
            DateCtrl.DisplayDate = Value.HasValue ? Value.Value.Date : DateTime.Now.Date;
        }

        /// <summary>
        /// Снимает отметку обработки с событий Key.Return
        /// </summary>
        public void HandleHandledKeyDown(object sender, RoutedEventArgs e)
        {
            KeyEventArgs ke = e as KeyEventArgs;
            // Clearing Handled lets the Return key keep routing to elements further up the tree.
            if (ke.Key == Key.Return)
            {
                ke.Handled = false;
            }
        }

        /// <summary>
        /// Получает, значение является корректным.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return Validator.ValidateBindings(this);
            }
        }

        /// <summary>
        /// Selects all text on focus so typing replaces the whole hour rather than inserting into
        /// it.
        /// </summary>
        private void HourText_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void MinuteText_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DatePickerTB != null)
            {
                // A new delegate for the same method and target compares equal to the one added in
                // UserControl_Loaded, so it removes that handler.
                DatePickerTB.RemoveHandler(KeyDownEvent, new RoutedEventHandler(HandleHandledKeyDown));
            }
        }

        /// <summary>
        /// Puts the picker into the visual state that matches its enabled flag each time the flag
        /// flips.
        /// </summary>
        private void DateCtrl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var dp = sender as DatePicker;
            if (dp.IsEnabled)
            {
                VisualStateManager.GoToState(dp, "Normal", true);
            }
            else
            {
                VisualStateManager.GoToState(dp, "Disabled", true);
            }
        }

        private void HourMinute_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the hour or minute box commits the edited time into Value.
            UpdateValue();
        }
    }
}
