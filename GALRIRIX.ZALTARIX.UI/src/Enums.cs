/*
 * Three enums of named choices: debtor action, table cell kind and conclusion number.
 */
namespace GALRIRIX.ZALTARIX.UI
{
  public enum FActionDebtor
  {
    CreateNew = 0,
    SelectExist = 1
  }

  public enum FCellType
  {
    Default = 0,
    RowHeader = 1,
    ColumnHeader = 2,
    Footer = 3,
    Link = 4
  }

  public enum FConclusions
  {
    /// <summary>
    /// Values start at 1, so default(FConclusions) is 0 and names no member.
    /// </summary>
    One = 1,
    Two = 2,
    Three = 3
  }
}
