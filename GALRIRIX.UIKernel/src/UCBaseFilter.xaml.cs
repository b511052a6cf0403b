/*
 * A filter control with three options, All, Current and My, each with a title, tooltip, checked
 * flag and visibility, plus a lookup tooltip, a current name, a selected tooltip and a command.
 * Values live in dependency properties. Their change callback, OnFieldChanged, calls back into the
 * matching CLR setter, which stores the same value again and raises PropertyChanged, so listeners
 * hear of changes from XAML, bindings and code alike. Visibility getters hide any option that has
 * no title, and both button handlers end in LookupCommand, which runs the bound command against
 * this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALRIRIX.UIKernel
{
    public partial class UCBaseFilter : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Name Static Properties
        /// <summary>
        /// Every property except ButtonClickCommand routes changes through OnFieldChanged so that
        /// values set by binding or XAML, which skip the CLR setters, still raise PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty TitleAllProperty = DependencyProperty.Register("TitleAll", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty TooltipAllProperty = DependencyProperty.Register("TooltipAll", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        /// <summary>
        /// No default is given in the metadata, so IsAll, IsCurrent and IsMy all start as false.
        /// </summary>
        public static readonly DependencyProperty IsAllProperty = DependencyProperty.Register("IsAll", typeof(bool), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        public static readonly DependencyProperty TitleCurrentProperty = DependencyProperty.Register("TitleCurrent", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty TooltipCurrentProperty = DependencyProperty.Register("TooltipCurrent", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        public static readonly DependencyProperty TitleMyProperty = DependencyProperty.Register("TitleMy", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty TooltipMyProperty = DependencyProperty.Register("TooltipMy", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty IsMyProperty = DependencyProperty.Register("IsMy", typeof(bool), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));

        public static readonly DependencyProperty ToolTipLookupProperty = DependencyProperty.Register("ToolTipLookup", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty CurrentNameProperty = DependencyProperty.Register("CurrentName", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty TooltipSelectedProperty = DependencyProperty.Register("TooltipSelected", typeof(string), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        /// <summary>
        /// Has no change callback, so no PropertyChanged is raised when the command is replaced.
        /// </summary>
        public static readonly DependencyProperty ButtonClickCommandProperty = DependencyProperty.Register("ButtonClickCommand", typeof(ICommand), typeof(UCBaseFilter));

        /// <summary>
        /// With no default given, the three visibility properties start as Visible, so an option
        /// shows as soon as its title is non-empty unless a caller sets another visibility.
        /// </summary>
        public static readonly DependencyProperty IsAllVisibilityProperty = DependencyProperty.Register("IsAllVisibility", typeof(Visibility), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        public static readonly DependencyProperty IsMyVisibilityProperty = DependencyProperty.Register("IsMyVisibility", typeof(Visibility), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));        
        public static readonly DependencyProperty IsCurrentVisibilityProperty = DependencyProperty.Register("IsCurrentVisibility", typeof(Visibility), typeof(UCBaseFilter), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnFieldChanged)));
        #endregion

        public UCBaseFilter()
        {
            // InitializeComponent builds the XAML content and assigns PART_Search. LookupCommand
            // uses PART_Search as the routed command target, so it relies on this having run.
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// The setter writes the dependency property again with the value it already holds, which
        /// raises no second change callback, so the round trip through OnFieldChanged ends here.
        /// </summary>
        public string TitleAll
        {
            get { return (string)GetValue(TitleAllProperty); }
            // A set from code raises PropertyChanged twice. SetValue fires OnFieldChanged, which
            // calls this setter again. The inner SetValue stores an equal value and fires no
            // callback, so the inner call notifies once, and the outer call then notifies again.
            set { SetValue(TitleAllProperty, value); OnPropertyChanged("TitleAll"); }
        }

        public string TooltipAll
        {
            get { return (string)GetValue(TooltipAllProperty); }
            set { SetValue(TooltipAllProperty, value); OnPropertyChanged("TooltipAll") ; }
        }

        public bool IsAll
        {
            // The cast cannot fail because the property is registered as bool, and an unset value
            // reads as false.
            get { return (bool)GetValue(IsAllProperty); }
            // Setting any of IsAll, IsCurrent or IsMy raises PropertyChanged for all three, so
            // bindings on the other two options refresh as well.
            set { SetValue(IsAllProperty, value); OnStatusChanged(); }
        }

        public string TitleCurrent
        {
          get { return (string)GetValue(TitleCurrentProperty); }
          set { SetValue(TitleCurrentProperty, value); OnPropertyChanged("TitleCurrent"); }
        }

        public string TooltipCurrent
        {
            get { return (string)GetValue(TooltipCurrentProperty); }
            set { SetValue(TooltipCurrentProperty, value); OnPropertyChanged("TooltipCurrent"); }
        }

        public bool IsCurrent
        {
            get { return (bool)GetValue(IsCurrentProperty); }
            // As with IsAll, a set from code runs OnStatusChanged twice, once in the re-entered
            // setter and once here. Changing IsCurrent from false to true therefore raises six
            // notifications: IsAll, IsCurrent and IsMy, twice each.
            set { SetValue(IsCurrentProperty, value); OnStatusChanged(); }
        }

        public string TitleMy
        {
            get { return (string)GetValue(TitleMyProperty); }
            set { SetValue(TitleMyProperty, value); OnPropertyChanged("TitleMy"); }
        }

        public string TooltipMy
        {
            get { return (string)GetValue(TooltipMyProperty); }
            set { SetValue(TooltipMyProperty, value); OnPropertyChanged("TooltipMy"); }
        }

        public bool IsMy
        {
            get { return (bool)GetValue(IsMyProperty); }
            set { SetValue(IsMyProperty, value); OnStatusChanged(); }
        }

        public string ToolTipLookup
        {
            get { return (string)GetValue(ToolTipLookupProperty); }
            set { SetValue(ToolTipLookupProperty, value); OnPropertyChanged("ToolTipLookup"); }
        }

        public string CurrentName  
        {
            get { return (string)GetValue(CurrentNameProperty); }
            set { SetValue(CurrentNameProperty, value); OnPropertyChanged("CurrentName"); }
        }

        public string TooltipSelected
        {
            get { return (string)GetValue(TooltipSelectedProperty); }
            set { SetValue(TooltipSelectedProperty, value); OnPropertyChanged("TooltipSelected"); }
        }
        
        /// <summary>
        /// The dependency property is typed ICommand, but this wrapper exposes only RoutedCommand.
        /// </summary>
        public RoutedCommand ButtonClickCommand
        {
            // The "as" cast means a bound command that is not a RoutedCommand reads as null here.
            // LookupCommand reads the dependency property directly and still executes such a
            // command.
            get { return GetValue(ButtonClickCommandProperty) as RoutedCommand; }
            set { SetValue(ButtonClickCommandProperty, value); }
        }

        public Visibility IsAllVisibility
        {
            get
            {
                // An option with no title reads as Collapsed whatever visibility was stored. The
                // stored value stays as set, and a change of TitleAll raises no PropertyChanged
                // for IsAllVisibility.
                if (string.IsNullOrEmpty(TitleAll))
                    return Visibility.Collapsed;

                // The stored value is returned only when TitleAll has text, so a caller that sets
                // Visible still sees Collapsed until a title is supplied.
                return (Visibility)GetValue(IsAllVisibilityProperty);
            }
            // This notifies only when the stored visibility is set. A binding on IsAllVisibility
            // that was read before TitleAll was filled keeps its old Collapsed result until
            // something raises IsAllVisibility again.
            set { SetValue(IsAllVisibilityProperty, value); OnPropertyChanged("IsAllVisibility"); }
        }

        public Visibility IsMyVisibility
        {
            get
            {
                // Follows the IsAllVisibility rule, keyed on TitleMy.
                if (string.IsNullOrEmpty(TitleMy))
                    return Visibility.Collapsed;

                return (Visibility)GetValue(IsMyVisibilityProperty);
            }
            set { SetValue(IsMyVisibilityProperty, value); OnPropertyChanged("IsMyVisibility"); }
        }

        public Visibility IsCurrentVisibility
        {
            get
            {
                // Follows the IsAllVisibility rule, keyed on TitleCurrent.
                if (string.IsNullOrEmpty(TitleCurrent))
                    return Visibility.Collapsed;

                return (Visibility)GetValue(IsCurrentVisibilityProperty);
            }
            set { SetValue(IsCurrentVisibilityProperty, value); OnPropertyChanged("IsCurrentVisibility"); }
        }
        #endregion

        #region static private methods
        /// <summary>
        /// Re-enters through the CLR setter matching the changed property, whose only extra work is
        /// the notification. A property missing from this chain raises none.
        /// </summary>
        private static void OnFieldChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The callbacks are registered only on UCBaseFilter, so the cast succeeds for this
            // control and its subclasses. Any other object is ignored.
            UCBaseFilter _obj = dependencyObject as UCBaseFilter;
            if (_obj == null)
                return;

            // Properties are matched by identity against the static fields, and each appears once,
            // so the order of the chain does not matter. The new value is cast to the type the
            // property was registered with.
            if (e.Property == TitleAllProperty)
                _obj.TitleAll = (string)e.NewValue;
            else if (e.Property == TooltipAllProperty)
                _obj.TooltipAll = (string)e.NewValue;
            else if (e.Property == IsAllProperty)
                _obj.IsAll = (bool)e.NewValue;
            else if (e.Property == TitleCurrentProperty)
                _obj.TitleCurrent = (string)e.NewValue;
            else if (e.Property == TooltipCurrentProperty)
                _obj.TooltipCurrent = (string)e.NewValue;
            else if (e.Property == IsCurrentProperty)
                _obj.IsCurrent = (bool)e.NewValue;
            else if (e.Property == TitleMyProperty)
                _obj.TitleMy = (string)e.NewValue;
            else if (e.Property == TooltipMyProperty)
                _obj.TooltipMy = (string)e.NewValue;            
            else if (e.Property == IsMyProperty)
                _obj.IsMy = (bool)e.NewValue;
            else if (e.Property == ToolTipLookupProperty)
                _obj.ToolTipLookup = (string)e.NewValue;
            else if (e.Property == CurrentNameProperty)
                _obj.CurrentName = (string)e.NewValue;
            else if (e.Property == IsAllVisibilityProperty)
                _obj.IsAllVisibility = (Visibility)e.NewValue;
            else if (e.Property == IsMyVisibilityProperty)
                _obj.IsMyVisibility = (Visibility)e.NewValue;
            else if (e.Property == IsCurrentVisibilityProperty)
                _obj.IsCurrentVisibility = (Visibility)e.NewValue;
            else if (e.Property == TooltipSelectedProperty)
                _obj.TooltipSelected = (string)e.NewValue;
        }
      #endregion

        #region Events
        /// <summary>
        /// The search button and the current-name button both run the same command.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Shares LookupCommand with CurrentButtonClick, so both buttons raise the same command
            // with the same parameter.
            LookupCommand();
        }

        private void LookupCommand()
        {
            // Does nothing when no command is set. The control goes as parameter, and a routed
            // command takes the search button as the target it is routed from.
            ICommand command = GetValue(ButtonClickCommandProperty) as ICommand;
            // RoutedCommand is tested first because it also implements ICommand. Going through the
            // plain ICommand.Execute would route from the focused element instead of PART_Search.
            RoutedCommand routedCommand = command as RoutedCommand;
            // Routing from PART_Search means a CommandBinding on this control or on any of its
            // ancestors can handle the command, wherever keyboard focus is.
            if (routedCommand != null)
                routedCommand.Execute(this, PART_Search);
            else if (command != null)
                command.Execute(this);
        }
        #endregion

        /// <summary>
        /// Protected, so a derived control can raise all three status notifications together after
        /// changing the options some other way.
        /// </summary>
        protected void OnStatusChanged()
        {
            // Listeners receive the three names in this order, and each is raised whatever its
            // current value.
            OnPropertyChanged("IsAll");
            OnPropertyChanged("IsCurrent");
            OnPropertyChanged("IsMy");
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Raised for every property except ButtonClickCommand, and often twice for a single
        /// change.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied first so that an unsubscribe between the null check and the call
        /// cannot leave a null delegate.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                // The sender is this control, and the event carries only the property name, so a
                // listener has to read the property again to get the new value.
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void CurrentButtonClick(object sender, RoutedEventArgs e)
        {
            // Running the same LookupCommand means a handler cannot tell which button was pressed
            // from the parameter, which is always this control.
            LookupCommand();
        }
    }
}
