/*
 * Holds proxy connection settings for an internet-connection screen as bindable properties. Each
 * setter stores the value and raises PropertyChanged with its own property name so bound controls
 * refresh. The string fields start empty rather than null, and the port is kept as text.
 */
using System;

using System.Windows;
using log4net;
using GALRIRIX.UIKernel;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Состояние экрана настроек подключения к интернету
    /// </summary>
    public class SInternetConnection : SBaseState
    {
        private bool _UseProxy;
        private string _Login = string.Empty;
        private string _Password = string.Empty;
        private string _Address = string.Empty;
        private string _Port = string.Empty;

        /// <summary>
        /// Each new value is also written to the console before being stored.
        /// </summary>
        public bool UseProxy
        {
            get { return _UseProxy; }
            set
            {
                Console.WriteLine(value);
                _UseProxy = value;
                OnPropertyChanged("UseProxy");
            }
        }

        public string Login
        {
            get { return _Login; }
            set { _Login = value; OnPropertyChanged("Login"); }
        }

        public string Password
        {
            get { return _Password; }
            set {  _Password = value; OnPropertyChanged("Password"); }
        }

        public string Address
        {
            get { return _Address; }
            set { _Address = value; OnPropertyChanged("Address"); }
        }

        public string Port
        {
            get { return _Port; }
            set { _Port = value; OnPropertyChanged("Port"); }
        }
    }
}
