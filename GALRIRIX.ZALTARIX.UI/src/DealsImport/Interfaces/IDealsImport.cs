namespace GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces
{
  #region Interfaces
  /// <summary>
  /// Описывает робота, который умеет парсить файл вида "*.name", который экспроируется с deal'а
  /// </summary>
  public interface IDealsImport
  {
    #region Поля

    /// <summary>
    /// Описание файла, который пойдет на парсинг
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Расширение файла, который собираемся читать
    /// </summary>
    string FileExtension { get; }

    /// <summary>
    /// Egamples/deals_1.name
    /// </summary>
    string ExampleFileName { get; }

    /// <summary>
    /// Отображать ли колонку "Предмет торгов"
    /// </summary>
    bool IsShowColumnSubject { get; }

    /// <summary>
    /// Модель по которой будем работать, разной реализации
    /// </summary>
    IImportModel ImportModel { get; }

    #endregion

    #region Методы

    /// <summary>
    /// Выбор файла и возвращает полный путь у выбранному файлу
    /// </summary>
    /// <returns></returns>
    string ChooceFileAndReturnName();

    /// <summary>
    /// Формирует JSON дэалов
    /// </summary>
    string GetDealsJsonGetDealsFromFile(IImportModel importModel, string filePath);

    #endregion
  }

  #endregion
}
