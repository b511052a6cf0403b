using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A menu of UIActions: each action is an item labelled with its name that runs its command on
    /// its target; a GroupAction opens its sub-actions and an EmptyAction is a separator.
    /// </summary>
    public class LabeledMenu : Menu
    {
        private static readonly Style ActionStyle = CreateActionStyle();

        public LabeledMenu()
        {
            ItemContainerStyle = ActionStyle;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ActionMenuItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            PrepareSeparator(element, item);
        }

        /// <summary>
        /// The item of an EmptyAction draws a separator, hidden while the action is disabled.
        /// </summary>
        private static void PrepareSeparator(DependencyObject element, object item)
        {
            if (item is EmptyAction)
            {
                var separator = (MenuItem)element;
                separator.Template = new ControlTemplate(typeof(MenuItem)) { VisualTree = new FrameworkElementFactory(typeof(Separator)) };
                separator.SetBinding(UIElement.VisibilityProperty, new Binding("IsEnabled") { Converter = new BooleanToVisibilityConverter() });
            }
        }

        private static Style CreateActionStyle()
        {
            var style = new Style(typeof(MenuItem));
            style.Setters.Add(new Setter(HeaderedItemsControl.HeaderProperty, new Binding("Name")));
            style.Setters.Add(new Setter(MenuItem.CommandProperty, new Binding("Command")));
            style.Setters.Add(new Setter(MenuItem.CommandTargetProperty, new Binding("CommandTarget")));
            style.Setters.Add(new Setter(MenuItem.CommandParameterProperty, new Binding("CommandParameter")));
            style.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, new Binding("ToolTip")));
            style.Setters.Add(new Setter(ItemsControl.ItemsSourceProperty, new Binding("SubActions")));
            style.Setters.Add(new Setter(UIElement.VisibilityProperty, new Binding("CommandIsVisible") { Converter = new BooleanToVisibilityConverter() }));
            style.Setters.Add(new Setter(ItemsControl.ItemContainerStyleProperty, style));
            return style;
        }

        /// <summary>
        /// Menu item of an action, whose sub-items are action items too.
        /// </summary>
        private class ActionMenuItem : MenuItem
        {
            protected override DependencyObject GetContainerForItemOverride()
            {
                return new ActionMenuItem();
            }

            protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
            {
                base.PrepareContainerForItemOverride(element, item);
                PrepareSeparator(element, item);
            }
        }
    }
}
