/*
 * Provides a picker control that shows an object's readable name in PART_Name, with a search
 * button and a clear button. Clicks on these buttons are raised again from the control as its own
 * bubbling FindClick and ClearClick events. When the control loads, the validation rules of the
 * outer binding on ObjectReadableName move to PART_Name's Text binding. Validation then runs on
 * the inner TextBox. Once the control has been unloaded, this move no longer happens.
 */
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public partial class UCObjectPicker : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// This is set on the first Unloaded and never reset.
        /// </summary>
        private bool _isUnload;
        public static DependencyProperty HeaderStringProperty = DependencyProperty.Register("HeaderString", typeof(string), typeof(UCObjectPicker));
        /// <summary>
        /// The field name differs from the registered name "HeaderWidth".
        /// </summary>
        public static DependencyProperty HeaderStringWidth = DependencyProperty.Register("HeaderWidth", typeof(decimal), typeof(UCObjectPicker));
        public static DependencyProperty ObjectReadableNameProperty = DependencyProperty.Register("ObjectReadableName", typeof(string), typeof(UCObjectPicker));
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static DependencyProperty IsCanSelectProperty = DependencyProperty.Register("IsCanSelect", typeof(bool), typeof(UCObjectPicker), new FrameworkPropertyMetadata(true));
        
        public static RoutedEvent FindClickEvent = EventManager.RegisterRoutedEvent("FindClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UCObjectPicker));
        public static RoutedEvent ClearClickEvent = EventManager.RegisterRoutedEvent("ClearClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UCObjectPicker));

        public static DependencyProperty ClearObjectProperty = DependencyProperty.Register("ClearObject", typeof(object), typeof(UCObjectPicker));
       
        public string HeaderString { get { return (string)GetValue(HeaderStringProperty); } set { SetValue(HeaderStringProperty, value); } }
        public decimal HeaderWidth { get { return (decimal)GetValue(HeaderStringWidth); } set { SetValue(HeaderStringWidth, value); } }
        public string ObjectReadableName { get { return (string)GetValue(ObjectReadableNameProperty); } set { SetValue(ObjectReadableNameProperty, value); } }
        public bool IsCanSelect { get { return (bool)GetValue(IsCanSelectProperty); } set { SetValue(IsCanSelectProperty, value); } }
        public object ClearObject { get { return GetValue(ClearObjectProperty); } set { SetValue(ClearObjectProperty, value); } }

        public FrameworkElement FindButton { get { return PART_Search; } }

        public event RoutedEventHandler FindClick { add { AddHandler(FindClickEvent, value); } remove { RemoveHandler(FindClickEvent, value); } }
        public event RoutedEventHandler ClearClick { add { AddHandler(ClearClickEvent, value); } remove { RemoveHandler(ClearClickEvent, value); } }
        #endregion

        #region Constructor
        public UCObjectPicker()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(UCObjectPicker_Loaded);
            this.Unloaded += new RoutedEventHandler(UCObjectPicker_Unloaded);
        }
        #endregion

        #region MoveBinding
        private void _MoveObjectReadableBinding()
        {
            if (_isUnload)
                return;

            // Without an outer binding there are no rules to move, and nothing happens.
            var bindingExpression = this.GetBindingExpression(ObjectReadableNameProperty);

            if (bindingExpression != null)
            {
                // Any error already raised on the outer binding is cleared, because its rules are
                // removed below.
                if (bindingExpression.HasError)
                    Validation.ClearInvalid(bindingExpression);

                // This requires PART_Name.Text to be bound in XAML. Otherwise ParentBinding is
                // read from a null expression.
                var txtBinding = PART_Name.GetBindingExpression(TextBox.TextProperty).ParentBinding;
                var binding = bindingExpression.ParentBinding;

                for (int i = 0; i < binding.ValidationRules.Count; i++)
                    txtBinding.ValidationRules.Add(binding.ValidationRules[i]);

                // The source rules are cleared so validation does not run twice. This also makes a
                // later Loaded add no duplicate rules.
                binding.ValidationRules.Clear();
                // Setting the binding again creates a new expression, so the copied rules take
                // effect.
                PART_Name.SetBinding(TextBox.TextProperty, txtBinding);
            }
        }
        #endregion
            
        #region Events
         private void UCObjectPicker_Loaded(object sender, RoutedEventArgs e)
        {
            _MoveObjectReadableBinding();
        }

        private void UCObjectPicker_Unloaded(object sender, RoutedEventArgs e)
        {
            _isUnload = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's click arguments are reused under this control's FindClick event.
            e.RoutedEvent = FindClickEvent;
            this.RaiseEvent(e);
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // ClearObject is reset before ClearClick is raised, so its handlers already see null.
            ClearObject = null;
            e.RoutedEvent = ClearClickEvent;
            this.RaiseEvent(e);
        }
      #endregion
    }
}
