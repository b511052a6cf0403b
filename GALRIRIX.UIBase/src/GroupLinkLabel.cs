/*
 * Shows a link that, when clicked, opens a context menu to its right listing a set of items. The
 * menu is created in the constructor and held in the DropDown dependency property. The change
 * callbacks of ItemsSource and ItemTemplateSelector pass each new value on to that menu, so the
 * menu's content follows whatever is bound to the label. The click handler only positions and
 * opens the menu.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
 #pragma warning disable 1591
namespace GALRIRIX.UIBase {
  public class GroupLinkLabel : LinkLabel {
    /// <summary>
    /// The menu that the click handler opens. The change callbacks write only to the menu held here
    /// at the moment of each change, so a menu put in later does not receive values set before it.
    /// </summary>
    public ContextMenu DropDown {
      get { return (ContextMenu) GetValue(DropDownProperty); }
      set { SetValue(DropDownProperty, value); }
    }
    public static DependencyProperty DropDownProperty = DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(GroupLinkLabel), new UIPropertyMetadata(null));
    
    public static object GetItemsSource(DependencyObject d) { return d.GetValue(ItemsSourceProperty); }
    public static void SetItemsSource(DependencyObject d, object value) { d.SetValue(ItemsSourceProperty, value); }
    public object ItemsSource { get { return GetItemsSource(this); } set { SetItemsSource(this, value); } }
    /// <summary>
    /// This is declared as object, but the change callback passes it on only as an ICollection. A
    /// list or array fills the menu, while any other value, or null, sets the menu's ItemsSource to
    /// null.
    /// </summary>
    public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(GroupLinkLabel), new PropertyMetadata( null, ItemsSourceChanged ));
 
    public static DataTemplate GetItemTemplate(DependencyObject d) { return (DataTemplate)d.GetValue(ItemTemplateProperty); }
    public static void SetItemTemplate(DependencyObject d, DataTemplate value) { d.SetValue(ItemTemplateProperty, value); }
    public DataTemplate ItemTemplate { get { return GetItemTemplate(this); } set { SetItemTemplate(this, value); } }
    public static DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(GroupLinkLabel));
    
    public static DataTemplateSelector GetItemTemplateSelector(DependencyObject d) { return (DataTemplateSelector) d.GetValue(ItemTemplateSelectorProperty); }
    public static void SetItemTemplateSelector(DependencyObject d, DataTemplateSelector value) { d.SetValue(ItemTemplateSelectorProperty, value); }
    public DataTemplateSelector ItemTemplateSelector { get { return GetItemTemplateSelector(this); } set { SetItemTemplateSelector(this, value); } }
    public static DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(GroupLinkLabel), new PropertyMetadata( null, ItemTemplateSelectorChanged ));

    /// <summary>
    /// Creating the menu here, before any property can change, gives the change callbacks a menu to
    /// write to from the start.
    /// </summary>
    public GroupLinkLabel() {
      DropDown = new ContextMenu();
      Click += GroupLinkLabel_Click;
    }

    /// <summary>
    /// Each click re-attaches the menu to this label and opens it to the right. When DropDown is
    /// null, the click does nothing.
    /// </summary>
    private void GroupLinkLabel_Click( object sender, RoutedEventArgs e ) {
      if ( DropDown != null ) {
        DropDown.PlacementTarget = this;
        DropDown.Placement = PlacementMode.Right;
        DropDown.IsOpen = true;
      }
    }

    private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      (d as GroupLinkLabel).DropDown.ItemsSource = e.NewValue as ICollection;
    }

    private static void ItemTemplateSelectorChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
      (d as GroupLinkLabel).DropDown.ItemTemplateSelector = e.NewValue as DataTemplateSelector;
    }
  }
}
 #pragma warning restore 1591
