using GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces
{
  #region Delegates

  /// <summary>
  /// Возникает, по завершению сбора дэала
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void DealHasReadedEventHandler(object sender, DealReadedEventsArgs e);

  /// <summary>
  /// Возникает, если дэал не был собран
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void DealsReadingHasErrorEventHandler(object sender, DealsReadingErrorEventsArgs e);

  /// <summary>
  /// Вызывается, когда завершилось чтение файла с дэалами
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void DealsReadingHasCompleteEventHandler(object sender, DealsReadingHasCompleteEventsArgs e);
    
  #endregion

  #region Interfaces

  /// <summary>
  /// Описывает хелпер, который принимает на вход файл вида "*.name",который генерируется с deal'а, и возвращает JSON с массивом дэалов + события
  /// </summary>
  public interface IImportModel
  {
    #region Events

    /// <summary>
    /// Происходит, когда построился дэал
    /// </summary>
    event DealHasReadedEventHandler DealHasReaded;

    /// <summary>
    /// Происходит, когда дэалы были успешно прочитаны
    /// </summary>
    event DealsReadingHasCompleteEventHandler DealsHasReadedSuccuefull;

    /// <summary>
    /// Происходит, если при создании дэала произошла ошибка
    /// </summary>
    event DealsReadingHasErrorEventHandler DealHasError;

    #endregion

    #region Methods

    /// <summary>
    ///     Читает файл со сделками, возвращает массив дэалов
    /// </summary>
    string GetJsonDealsFromFile(string pathToFile);

    #endregion
  }

  #endregion
}
