/*
 * Defines two exception types for the business logic layer; BLLException also offers a helper that
 * logs an error before throwing it.
 */
using System;
using log4net;

namespace GALRIRIX.BLL
{
  /// <summary>
  /// Выбрасывается на уровне бизнес логики
  /// </summary>
  public class BLLException : Exception
  {
    public BLLException(string error)
      : base(error)
    { }

    public BLLException(string error, Exception inner)
      : base(error, inner)
    { }

    /// <summary>
    /// Logs the message and the inner exception through the given log, then throws a BLLException
    /// that wraps that exception, so a call to it never returns normally.
    /// </summary>
    public static void Throw(string message, Exception ex, ILog log)
	  {
		  log.Error(message, ex);
		  throw new BLLException(message, ex);
	  }
  }

  /// <summary>
  /// Ошибка отсутствия объекта
  /// </summary>
  public class ObjectNotFoundException : Exception
  {
    public ObjectNotFoundException(string error)
      : base(error)
    { }

    public ObjectNotFoundException(string error, Exception inner)
      : base(error, inner)
    { }
  }
}
