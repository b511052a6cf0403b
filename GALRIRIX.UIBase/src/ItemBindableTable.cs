/*
 * Renders a single bound object as a table by turning a template into one row group whose data
 * context is that object. Setting the source fires the change callback. Setting the template or
 * the template selector through its setter rebuilds the table right away. All three paths end in
 * ApplyTemplate, which reads the current source, template and selector and replaces the table's
 * row groups.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
 #pragma warning disable 1591
namespace GALRIRIX.UIBase {
  public class ItemBindableTable : Table {
    public static object GetItemSource( DependencyObject d ) { return d.GetValue( ItemSourceProperty ); }
    public static void SetItemSource(DependencyObject d, object value) { d.SetValue(ItemSourceProperty, value); }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object ItemSource { get { return GetItemSource(this); } set { SetItemSource(this, value); } }
    public static DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(object), typeof(ItemBindableTable), new PropertyMetadata( null, ItemSourceChanged ));

    public static DataTemplate GetItemTemplate(DependencyObject d) { return (DataTemplate) d.GetValue(ItemTemplateProperty); }
    public static void SetItemTemplate(DependencyObject d, DataTemplate value) {
      d.SetValue(ItemTemplateProperty, value);
      ApplyTemplate((ItemBindableTable)d, null);
    }
    public DataTemplate ItemTemplate { get { return GetItemTemplate(this); } set { SetItemTemplate( this, value ); } }
    public static DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemBindableTable));

    public static DataTemplateSelector GetItemTemplateSelector(DependencyObject d) { return (DataTemplateSelector) d.GetValue(ItemTemplateSelectorProperty); }
    public static void SetItemTemplateSelector(DependencyObject d, DataTemplateSelector value) {
      d.SetValue(ItemTemplateSelectorProperty, value);
      ApplyTemplate((ItemBindableTable)d, null);
    }
    public DataTemplateSelector ItemTemplateSelector { get { return GetItemTemplateSelector(this); } set { SetItemTemplateSelector( this, value ); } }
    public static DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(ItemBindableTable), new PropertyMetadata( null ));

    private static void ItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      ApplyTemplate( (ItemBindableTable)d, e.NewValue );
    }

    /// <summary>
    /// The item argument is the new source from the change callback, or null from the template
    /// setters, in which case the stored source is read. When the source is null the call does
    /// nothing, so the existing row groups stay.
    /// </summary>
    private static void ApplyTemplate( ItemBindableTable ctl, object item ) {
      if ( item == null ) {
        item = GetItemSource(ctl);
      }
      if ( item != null ) {
        ctl.RowGroups.Clear();
        var dataTemplate = GetItemTemplate(ctl);
        var itemTemplateSelector = GetItemTemplateSelector(ctl);
        // A selector takes precedence over the plain template. It is asked once for the whole
        // object, with the table as the container.
        var itemTemplate = itemTemplateSelector != null ? itemTemplateSelector.SelectTemplate(item, ctl) : dataTemplate;
        if ( itemTemplate != null ) {
          // LoadContent builds a fresh copy of the template's tree. The row groups were already
          // cleared, so a template whose root is not a TableRowGroup throws and leaves the table
          // empty. A null template also leaves the table empty.
          if ( !( itemTemplate.LoadContent() is TableRowGroup rg ) ) {
            throw new Exception( "Root element of ItemTemplate for ItemsBindableTable must be TableRowGroup" );
          }
          rg.DataContext = item;
          ctl.RowGroups.Add( rg );
        }
      }
    }
  }
}
 #pragma warning restore 1591
