/*
 * A toggle button that opens its attached context menu just below itself when clicked. Its checked
 * state is bound to the menu's IsOpen, so it looks pressed only while the menu is open.
 */
#region Using Directives
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
#endregion

namespace GALRIRIX.UIBase
{
    public class DropDownButton : ToggleButton
    {
        public DropDownButton()
        {
            Binding binding = new Binding("DropDown.IsOpen");
            binding.Source = this;
            SetBinding(IsCheckedProperty, binding);
        }

        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(DropDownButton), new UIPropertyMetadata(null));

        public ContextMenu DropDown
        {
            get { return (ContextMenu)GetValue(DropDownProperty); }
            set { SetValue(DropDownProperty, value); }
        }


        /// <summary>
        /// base.OnClick is not called, so clicking neither toggles IsChecked directly nor raises
        /// Click.
        /// </summary>
        protected override void OnClick()
        {
            if (DropDown != null)
            {
                DropDown.PlacementTarget = this;
                DropDown.Placement = PlacementMode.Bottom;
                DropDown.IsOpen = true;
            }
        }
    }
}
