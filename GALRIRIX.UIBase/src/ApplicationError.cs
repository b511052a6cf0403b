/*
 * Turns an exception into three display strings: its message, its inner exception's message, and a
 * detail text. The detail holds a timestamp, the full exception text, and the application, OS and
 * CLR versions. A null exception yields only a fixed fallback message, with an empty inner message
 * and detail.
 */
namespace GALRIRIX.UIBase
{
    public class ApplicationError : IApplicationError
    {
        private string _message = string.Empty;
        public virtual string Message { get { return _message; } }

        private string _innerMessage = string.Empty;
        public virtual string InnerMessage { get { return _innerMessage; } }

        private string _detail = string.Empty;
        public virtual string Detail { get { return _detail; } }

        public ApplicationError(System.Exception ex)
        {
            if (ex == null)
            {
                _message = "Ошибка"; return;
            }
            _message = ex.Message;
            _innerMessage = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
            _detail += string.Format("{0}\r\n{1}\r\n", System.DateTime.Now, ex.ToString());
            // When the inner exception is a TargetInvocationException that itself wraps another
            // exception, its full text is appended as well, because reflection calls wrap the real
            // error this way.
            if (ex.InnerException is System.Reflection.TargetInvocationException)
            {
                var i = ex.InnerException as System.Reflection.TargetInvocationException;
                if (i.InnerException != null)
                    _detail += string.Format("\r\n{0}\r\n\r\n", i.ToString());
            }
            // Product and Version come from the static AppConfig values, so they appear empty if
            // not yet set.
            _detail += string.Format("App: {0} {1}\r\nOS:  {2}\r\nCLR: {3}", AppConfig.Product, AppConfig.Version, System.Environment.OSVersion.ToString(), System.Environment.Version.ToString());
        }
    }
}
