/*
 * Turns a template argument that describes a table into RTF table text. GetObjectTable reads the
 * argument's Header, Options and Rows entries into an InternalTable, calling itself again for rows
 * given as objects. GetRtfTable then lays the header and rows out as RtfRow cells, and rows that
 * are themselves tables become one cell built by GetRtfNestTable. The TableOrientation option
 * picks the layout: 1 gives a header row followed by one row per record. Any other value gives one
 * row per header entry, with each record's values spread down those rows. Invoke returns an empty
 * Terminal when the first argument is missing or is not an Object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.ReportGeneration.Functions
{
  using System;
  using log4net;
  using GALRIRIX.ReportGeneration.Domain;
  using GALRIRIX.ReportGeneration.Functions.Rtf;
  using GALRIRIX.Tpl;
  using GALRIRIX.Tpl.Parameter;
  using GALRIRIX.Tpl.stdFunctions;
  using Object = GALRIRIX.Tpl.Parameter.Object;

  internal class Table : ACallByValueFunction
  {
    #region Константы

    // общие
    private const string entity_table = "Table";
    private const string entity_header = "Header";
    private const string entity_options = "Options";

    // строки
    private const string entity_rows = "Rows";
    private const string entity_exists_rows = "RowsExists";
    #endregion

    #region Классы

    /// <summary>
    /// Rows holds either string lists, one per record, or nested InternalTable instances, both
    /// filled by GetObjectTable.
    /// </summary>
    internal class InternalTable : JsonTable
    {
      public InternalTable()
      {
        Header = new List<string>();
        Options = new Dictionary<string, object>();
        Rows = new List<object>();
      }

      public void SetHeader(Collection collection)
      {
        foreach (var item in collection)
        {
          // Every header item must be a Terminal with a non-null value, otherwise the cast or
          // ToString throws.
          Header.Add(((Terminal)item).Value.ToString());
        }
      }

      private bool? _IsVertical = null;

      public bool IsVertical
      {
        get
        {
          // The orientation is read from Options once and then cached. Options must therefore be
          // filled before the first read, and later changes to Options have no effect on it.
          if (!_IsVertical.HasValue)
          {
            object val;
            // Only a TableOrientation value that converts to the number 1 gives the vertical
            // layout. A missing key or any other value gives the horizontal layout.
            _IsVertical = Options.TryGetValue("TableOrientation", out val) && Convert.ToInt16(val) == 1;
          }
          return _IsVertical.Value;
        }
      }

      public void SetOptions(IParameter parameter)
      {
        var obj = parameter as IObject;
        // A parameter that is not an IObject is ignored, which leaves Options empty.
        if (parameter == null || obj == null)
        {
          return;
        }
        foreach (var item in obj)
        {
          var terminal = item.Value as ITerminal;
          if (terminal != null && terminal.Value != null)
          {
            // Entries whose value is not a terminal, or is null, are skipped. Dictionary.Add
            // throws if the same key comes twice.
            this.Options.Add(item.Key, terminal.Value);
          }
        }
      }
    }
    #endregion

    private readonly ILog _log = LogManager.GetLogger(typeof(Table));

    private InternalTable GetObjectTable(Object contentTable)
    {
      InternalTable internalTable = new InternalTable();

      // Keys are handled in the dictionary's enumeration order. RowsExists is accepted but does
      // nothing, and any other key is only logged.
      foreach (var item in (Dictionary<string, IParameter>)contentTable)
      {
        switch (item.Key)
        {
          // Заголовок
          case entity_header:
            internalTable.SetHeader(item.Value as Collection);
            break;

          // Опции
          case entity_options:
            internalTable.SetOptions(item.Value);
            break;

          // Строки
          case entity_rows:
            var instanceForRows = item.Value.GetType();
            // A Rows value of type Object becomes one nested-table row. A collection is walked
            // entry by entry: an inner collection of terminals becomes a list of strings, and an
            // object becomes a nested table.
            if (instanceForRows.IsAssignableFrom(typeof(Object)))
            {
              internalTable.Rows.Add(GetObjectTable(item.Value as Object));
            }
            else if (instanceForRows.IsAssignableFrom(typeof(Collection)))
            {
              foreach (var entity in item.Value as Collection)
              {
                var instanceForRow = entity.GetType();
                if (typeof(Collection).IsAssignableFrom(instanceForRow))
                {
                  Collection temp = entity as Collection;
                  IList<string> list = new List<string>();
                  foreach (var col in temp)
                  {
                    list.Add(((Terminal)col).Value.ToString());
                  }
                  internalTable.Rows.Add(list);
                }
                else if (typeof(Object).IsAssignableFrom(instanceForRow))
                {
                  internalTable.Rows.Add(GetObjectTable(entity as Object));
                }
              }
            }
            else
            {
              // A Rows value of any other type is logged and adds no rows.
              _log.ErrorFormat("Неожиданный тип данных для колонок {0}", instanceForRows.ToString());
            }
            break;

          // Имеются ли каждая n-ая строки?
          case entity_exists_rows:
            break;

          // default
          default:
            _log.ErrorFormat("Неизвестный ключ в таблице {0}", item.Key);
            break;
        }
      }
      return internalTable;
    }

    /// <summary>
    /// Builds the same layout as GetRtfTable for a table that sits inside a cell. It uses the
    /// nested row and cell types and writes each row's items as text.
    /// </summary>
    private ICollection<RtfNestRow> GetRtfNestTable(InternalTable internalTable)
    {
      // Таблица в Word
      IList<RtfNestRow> tableResult = new List<RtfNestRow>();

      // заголовок
      if (internalTable.IsVertical)
      {
        IList<RtfNestCell> cells = new List<RtfNestCell>();
        foreach (var val in internalTable.Header)
        {
          cells.Add(new RtfNestCell(val));
        }
        RtfNestRow row = new RtfNestRow(cells);
        tableResult.Add(row);
      }
      else
      {
        foreach (var val in internalTable.Header)
        {
          RtfNestRow row = new RtfNestRow();
          row.Cells.Add(new RtfNestCell(val));
          tableResult.Add(row);
        }
      }

      // данные
      int index = 0;
      foreach (var row in internalTable.Rows)
      {
        RtfNestRow smallRow = null;
        if (internalTable.IsVertical)
        {
          smallRow = new RtfNestRow();
          tableResult.Add(smallRow);
        }

        #region Создание строк (главные)
        foreach (var cell in row as IEnumerable)
        {
          if (internalTable.IsVertical)
          {
            smallRow.Cells.Add(new RtfNestCell(cell.ToString()));
          }
          else
          {
            tableResult[index].Cells.Add(new RtfNestCell(cell.ToString()));
            // перескок до нужной строки
            if (index++ == tableResult.Count - 1)
            {
              index = 0;
            }
          }
        }
        #endregion
      }
      return tableResult;
    }

    private RtfTable GetRtfTable(InternalTable internalTable)
    {
      RtfTable tableResult = new RtfTable();
      tableResult.Options = internalTable.Options;
      
      // заголовок
      if (internalTable.IsVertical)
      {
        
        List<RtfCell> cells = new List<RtfCell>();
        foreach (var val in internalTable.Header)
        {
          cells.Add(new RtfCell(val));
        }
        RtfRow row = new RtfRow(cells);
        tableResult.Rows.Add(row);
      }
      else
      {
        // In the horizontal layout each header entry starts its own row, so the number of rows
        // equals the header length, and each record fills one column across them.
        foreach (var val in internalTable.Header)
        {
          RtfRow row = new RtfRow(new List<RtfCell>() { new RtfCell(val) });
          tableResult.Rows.Add(row);
        }
      }
      // данные
      int index = 0;
      foreach (var row in internalTable.Rows)
      {
        RtfRow smallRow = null;
        if (internalTable.IsVertical)
        {
          smallRow = new RtfRow();
          tableResult.Rows.Add(smallRow);
        }

        // Векторная таблица
        if (typeof(IEnumerable).IsAssignableFrom(row.GetType()))
        {
          foreach (var cell in row as IEnumerable)
          {
            if (internalTable.IsVertical)
            {
              smallRow.Cells.Add(new RtfCell(cell.ToString()));
            }
            else
            {
              // Values are dealt round-robin down the rows: index moves one row per value and goes
              // back to 0 after the last row, because the check compares the value before the
              // increment with the last index. With header A,B and records [1,2],[3,4], the rows
              // become "A 1 3" and "B 2 4".
              tableResult.Rows[index].Cells.Add(new RtfCell(cell.ToString()));
              // перескок до нужной строки
              if (index++ == tableResult.Rows.Count - 1)
              {
                index = 0;
              }
            }
          }
          // проход уровнем выше
          continue;
        }

        // вложенная таблица
        var cellInTable = new RtfCell(GetRtfNestTable(row as InternalTable));
        // A nested-table row becomes one cell holding a table of RtfNestRow rows. That cell is
        // placed by the same vertical or round-robin rule as plain cells.
        if (internalTable.IsVertical)
        {
          smallRow.Cells.Add(cellInTable);
        }
        else
        {
          tableResult.Rows[index].Cells.Add(cellInTable);
          // перескок до нужной строки
          if (index++ == tableResult.Rows.Count - 1)
          {
            index = 0;
          }
        }
      }
      
      return tableResult;
    }

    

    private IParameter GetTable(Object objTable)
    {
      InternalTable table = GetObjectTable(objTable);
      // The RtfTable's string form is the RTF text returned, wrapped in DirectText as Image does
      // with its markup.
      return new DirectText(GetRtfTable(table).ToString());
    }

    public override IParameter Invoke(IDictionary<string, IParameter> arguments)
    {
      IParameter result = null;

      // Only the first argument is read, and any further arguments are ignored.
      if (arguments.Count > 0)
      {
        var arg = arguments.ElementAt(0);
        if (arg.Value != null)
        {
          Object temp = arg.Value as Object;
          if (temp != null)
          {
            result = GetTable(temp);
          }
        }
      }

      return result ?? new Terminal(string.Empty);
    }
  }
}
