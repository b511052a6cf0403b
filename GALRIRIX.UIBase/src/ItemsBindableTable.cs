/*
 * Renders a bound sequence as table rows, one row per item, each row built from a template whose
 * root is a TableRow. The source change callback and the template and selector setters all lead to
 * RebuildItems. It reads the current source, template and selector, then refills the rows of the
 * first row group from scratch, giving each row its item as data context.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
 #pragma warning disable 1591
namespace GALRIRIX.UIBase {
  public class ItemsBindableTable : Table {
    public static DataTemplate GetItemTemplate(DependencyObject d) { return (DataTemplate) d.GetValue(ItemTemplateProperty); }
    public static void SetItemTemplate(DependencyObject d, DataTemplate value) {
      d.SetValue(ItemTemplateProperty, value);
      RebuildItems((ItemsBindableTable)d);
    }
    public DataTemplate ItemTemplate { get { return GetItemTemplate(this); } set { SetItemTemplate( this, value ); } }
    public static DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsBindableTable));

    public static IEnumerable GetItemsSource(DependencyObject d) { return (IEnumerable) d.GetValue(ItemsSourceProperty); }
    public static void SetItemsSource(DependencyObject d, IEnumerable value) { d.SetValue(ItemsSourceProperty, value); }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IEnumerable ItemsSource { get { return GetItemsSource(this); } set { SetItemsSource(this, value); } }
    public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsBindableTable), new PropertyMetadata( null, ItemsSourceChanged ));

    public static DataTemplateSelector GetItemTemplateSelector(DependencyObject d) { return (DataTemplateSelector) d.GetValue(ItemTemplateSelectorProperty); }
    public static void SetItemTemplateSelector(DependencyObject d, DataTemplateSelector value) {
      d.SetValue(ItemTemplateSelectorProperty, value);
      RebuildItems((ItemsBindableTable)d);
    }
    public DataTemplateSelector ItemTemplateSelector { get { return GetItemTemplateSelector(this); } set { SetItemTemplateSelector( this, value ); } }
    public static DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(ItemsBindableTable), new PropertyMetadata( null ));

    private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      RebuildItems( (ItemsBindableTable)d, (IEnumerable)e.NewValue );
    }

    /// <summary>
    /// The template setters use this overload because they have no new source to pass, so the
    /// stored source is read instead.
    /// </summary>
    private static void RebuildItems(ItemsBindableTable ctl) {
      RebuildItems(ctl, null);
    }
    /// <summary>
    /// When the source is null, the method returns at once and keeps the current rows. Only the
    /// first row group is filled, and one is created when the table has none. Any other row groups
    /// and their rows are left as they are.
    /// </summary>
    private static void RebuildItems(ItemsBindableTable ctl, IEnumerable items) {
      if ( items == null ) {
        items = GetItemsSource(ctl);
      }
      if ( items != null ) {
        if ( ctl.RowGroups.Count == 0 ) {
          ctl.RowGroups.Add( new TableRowGroup() );
        }
        TableRowGroup rowGroup = ctl.RowGroups[0];
        rowGroup.Rows.Clear();

        var dataTemplate = GetItemTemplate(ctl);
        var itemTemplateSelector = GetItemTemplateSelector(ctl);
        // When a selector is set, it picks a template for each item. An item that gets no template
        // is skipped: with three items and a selector that returns null for the second, the table
        // gets two rows.
        foreach ( var item in items ) {
          var itemTemplate = itemTemplateSelector != null ? itemTemplateSelector.SelectTemplate(item, ctl) : dataTemplate;
          if ( itemTemplate != null ) {
            // The group was cleared first and is filled in order, so rows added for earlier items
            // stay in the table when a template with a non-TableRow root throws.
            if (!(itemTemplate.LoadContent() is TableRow r)) {
              throw new Exception("Root element of ItemDataTemplate for ItemsBindableTable must be TableRow");
            }

            r.DataContext = item;
            rowGroup.Rows.Add(r);
          }
        }
      }
    }
  }
}
 #pragma warning restore 1591
