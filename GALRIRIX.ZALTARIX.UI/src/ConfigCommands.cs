namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Команды для страницы конфигурации
  /// </summary>
  public class ConfigCommands
  {
    /// <summary>
    /// Сохранить путь расположения БД
    /// </summary>
    public static readonly CmdChangeDBPath ChangeDB = new CmdChangeDBPath();

    /// <summary>
    /// Установить путь в значение по умолчанию
    /// </summary>
    public static readonly CmdReset Reset = new CmdReset();

    /// <summary>
    /// Создать запрос на регистрацию
    /// </summary>
    public static readonly CmdCreateRequest CreateRequest = new CmdCreateRequest();

    /// <summary>
    /// Показать процедуру загрузки ключа активации
    /// </summary>
    public static readonly CmdAppyKey ApplyKey = new CmdAppyKey();

    /// <summary>
    /// Регистрация приложения
    /// </summary>
    public static readonly CmdRegApp RegApp = new CmdRegApp();

    /// <summary>
    /// Обновить схему базы данных
    /// </summary>
    public static readonly CmdUpdateDB UpdateDB = new CmdUpdateDB();

    /// <summary>
    /// Активировать код техподдержки
    /// </summary>
    public static readonly CmdActivatingSupport ActivatingSupport = new CmdActivatingSupport();
  }
}
