/*
 * Builds the footer row of an Xceed DataGrid as XAML text at runtime and parses it into a
 * DataTemplate. GridRowFooter wraps the markup of its cells, in list order, in an xcdg:StatRow.
 * GetDataTemplate parses that markup with a ParserContext supplying the default, x and xcdg
 * prefixes. Each cell's Tag holds either raw ConverterParameter markup or a MultiBinding through a
 * GridFooterConverterBase subclass. That subclass receives the grid state as SGridBase and returns
 * the text the cell's TextBlock displays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace GALRIRIX.UIBase
{
  /// <summary>
  /// Подвал грида
  /// </summary>
  public class GridRowFooter
  {
    /// <summary>
    /// Колонки
    /// </summary>
    private IList<GridCellFooter> _cells = new List<GridCellFooter>();

    /// <summary>
    /// Колонки
    /// </summary>
    public IList<GridCellFooter> Cells
    {
      // Returns the live list; callers add cells to it directly, and the next read of Source
      // reflects them.
      get { return this._cells; }
    }


    /// <summary>
    /// Получить источник подвала грида
    /// </summary>
    public string Source
    {
      get { return this.GetSource(); }
    }

    private string GetSource()
    {
      StringBuilder builder = new StringBuilder();
      // The root declares the uibase and uikern prefixes so a cell's Converter can name a type in
      // those namespaces; xcdg and x are not declared here and come only from the ParserContext in
      // GetDataTemplate.
      builder.AppendLine("<DataTemplate xmlns:uibase=\"clr-namespace:GALRIRIX.UIBase;assembly=GALRIRIX.UIBase\" xmlns:uikern=\"clr-namespace:GALRIRIX.UIKernel;assembly=GALRIRIX.UIKernel\">");
      builder.AppendLine("<xcdg:StatRow>");
      foreach (GridCellFooter cell in this.Cells)
      {
        builder.AppendLine(cell.Source);
      }
      builder.AppendLine("</xcdg:StatRow>");
      builder.AppendLine("</DataTemplate>");
      return builder.ToString();
    }

    public DataTemplate GetDataTemplate()
    {
      ParserContext context = new ParserContext();
      context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
      context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
      context.XmlnsDictionary.Add("xcdg", "http://schemas.xceed.com/wpf/xaml/datagrid");

      // The text is encoded as UTF-8 (Encoding.UTF8 reached through ASCIIEncoding), so non-ASCII
      // parameter text survives parsing.
      DataTemplate template = (DataTemplate)XamlReader.Load(new MemoryStream(ASCIIEncoding.UTF8.GetBytes(this.Source)), context);
      // Instantiating the content once makes errors inside the template, such as an unknown
      // converter type, surface here; the created tree is discarded.
      template.LoadContent();
      return template;
    }
  }

  /// <summary>
  /// Ячейка для подвала грида
  /// </summary>
  public class GridCellFooter
  {
    /// <summary>
    /// Имя поля, связанного с ячейкой, ValueMember в таблице
    /// </summary>
    public string FieldName
    {
      get;
      set;
    }

    /// <summary>
    /// Тип конвертора для вычисления итоговых данных
    /// </summary>
    public string Converter
    {
      get;
      set;
    }

    /// <summary>
    /// Параметр для конвертора
    /// </summary>
    public string ConverterParameter
    {
      get;
      set;
    }

    /// <summary>
    /// Получить источник для ячейки
    /// </summary>
    public string Source
    {
      get { return this.GetSource(); }
    }

    /// <summary>
    /// Тип ячейки подвала
    /// </summary>
    public GridCellFooterType Type
    {
      get;
      set;
    }

    private string GetSource()
    {
      StringBuilder builder = new StringBuilder();
      // FieldName and the other properties are inserted verbatim without XML escaping, so each
      // value must already be valid at its place in the markup.
      builder.AppendFormat("<xcdg:StatCell FieldName=\"{0}\">", this.FieldName);

      if (!string.IsNullOrEmpty(this.Converter))
      {
        // Converter must be an element name the parser can resolve; for example,
        // "uibase:StringFooterConverter" yields <uibase:StringFooterConverter
        // x:Key="myConverter"/> in this cell's own resources.
        builder.AppendFormat("<xcdg:StatCell.Resources><{0} x:Key=\"myConverter\"/></xcdg:StatCell.Resources>", this.Converter);
      }

      builder.AppendLine("<xcdg:StatCell.Tag>");
      if (string.IsNullOrEmpty(this.Converter))
      {
        // With no converter, the parameter is written as raw Tag content, so it may be plain text
        // or markup; a null parameter adds only a line break.
        builder.AppendLine(this.ConverterParameter);
      }       
      else
      {
        // The empty Binding passes the cell's data context, which the base converter expects to be
        // an SGridBase; the ViewItems binding makes the value recompute when that property
        // changes.
        builder.AppendLine("<MultiBinding Converter=\"{StaticResource ResourceKey=myConverter}\" ");
        // A null parameter becomes an empty attribute, so StringFooterConverter then shows an
        // empty string.
        builder.AppendFormat("ConverterParameter=\"{0}\" >", (this.ConverterParameter ?? string.Empty));
        builder.AppendLine("<Binding />");
        builder.AppendLine("<Binding Path=\"ViewItems\" UpdateSourceTrigger=\"PropertyChanged\" />");
        builder.AppendLine("</MultiBinding>");
      }
      builder.AppendLine("</xcdg:StatCell.Tag>");

      builder.AppendLine("<xcdg:StatCell.Content>");
      builder.AppendLine(this.GetContent());
      builder.AppendLine("</xcdg:StatCell.Content>");
      builder.AppendLine("</xcdg:StatCell>");

      return builder.ToString();
    }

    private string GetContent()
    {
      StringBuilder builder = new StringBuilder();

      // Any Type other than the two alignments leaves Content empty, so the cell shows nothing.
      switch (this.Type)
      {
        case GridCellFooterType.TextBlock_Right:
        {
          builder.AppendLine("<TextBlock TextAlignment=\"Right\" TextTrimming=\"WordEllipsis\" TextWrapping=\"Wrap\">");
          builder.AppendLine("<TextBlock.Text>");
          // Displays the ancestor StatCell's Tag, that is, the converter result or the raw
          // parameter text.
          builder.AppendLine("<Binding Path=\"Tag\" RelativeSource=\"{RelativeSource FindAncestor, AncestorType={x:Type xcdg:StatCell}}\"/>");
          builder.AppendLine("</TextBlock.Text>");
          builder.AppendLine("</TextBlock>");
          break;
        }
        case GridCellFooterType.TextBlock_Left:
        {
          builder.AppendLine("<TextBlock TextAlignment=\"Left\" TextTrimming=\"WordEllipsis\" TextWrapping=\"Wrap\">");
          builder.AppendLine("<TextBlock.Text>");
          builder.AppendLine("<Binding Path=\"Tag\" RelativeSource=\"{RelativeSource FindAncestor, AncestorType={x:Type xcdg:StatCell}}\"/>");
          builder.AppendLine("</TextBlock.Text>");
          builder.AppendLine("</TextBlock>");
          break;
        }
      }


      return builder.ToString();
    }

  }

  /// <summary>
  /// Преобразователь для значения итога в ячейке подвала грида
  /// </summary>
  public abstract class GridFooterConverterBase : IMultiValueConverter
  {
    public abstract string Convert(SGridBase state, Type targetType, object parameter, System.Globalization.CultureInfo culture);

    /// <summary>
    /// Only value[0] is passed on; the second MultiBinding value, ViewItems, only re-triggers
    /// conversion. Null is returned when there are no values or when the first value is not an
    /// SGridBase.
    /// </summary>
    public virtual object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null || value.Length == 0)
      {
        return null;
      }

      SGridBase state = value[0] as SGridBase;
      if (state == null)
      {
        return null;
      }

      return this.Convert(state, targetType, parameter, culture);
    }

    /// <summary>
    /// Footer values are one-way; nothing is converted back.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
    }

    /// <summary>
    /// Reads a public property by name through reflection. A missing property, a null value or a
    /// value of another type gives default(T); for example, GetValue&lt;int&gt; on a long property
    /// returns 0 because a boxed long is not an int.
    /// </summary>
    protected T GetValue<T>(object obj, string property) where T : IComparable
    {
      System.Reflection.PropertyInfo prop = obj.GetType().GetProperty(property);
      if (prop != null)
      {
        object val = prop.GetValue(obj, null);
        if (val is T)
        {
           return (T)val;
        }
      }
      return default(T); 
    }
  }

  public class StringFooterConverter : GridFooterConverterBase
  {
    /// <summary>
    /// Shows the ConverterParameter text as-is, or an empty string when it is null.
    /// </summary>
    public override string Convert(SGridBase state, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (parameter != null)
      {
        return parameter.ToString();  
      }
      return String.Empty; 
    }
  }

}
