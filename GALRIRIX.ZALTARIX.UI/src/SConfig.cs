/*
 * Backs the application settings screen, editing Home.Instance. LoadData initialises registration
 * data and then calls Update, which copies the module list, database status and colours from Home
 * into properties and announces them. Most other properties read straight through to Home,
 * BaseHome or saved application settings each time they are read. The help-registration text and
 * command depend on whether a user request was already sent and on the online-license flag.
 * Writing IsBackgroundDownloadUpdate saves the setting immediately.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;
using log4net;
using GALRIRIX.UIKernel;
using GALRIRIX.BLL;
using System.Windows.Media;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Состояния экрана конфигурации
    /// </summary>
    public class SConfig : SDialog<Home>
    {
        public override string Title
        {
            get { return "Настройки приложения «Финансовый анализ» " + "версия " + UIKernel.Settings.PRODUCT_VERSION.ToString(4); }
        }

        public string DbPath
        {
            get { return BaseHome.DBPATH; }
        }

        public string DbStatus
        {
            get;
            protected set;
        }

        public SolidColorBrush DbStatusColor
        {
            get; 
            protected set;
        }

        /// <summary>
        /// True only when DbStatus equals BaseHome.MSG_DB_NEEDUPDATE_SUP; set in Update.
        /// </summary>
        public bool IsDBNeedUpdateSup
        {
            get; protected set;
        }

        public string Status
        {
            get { return ObjectForEdit.Status; }
        }

        public SolidColorBrush ColorStatus
        {
            get { return ObjectForEdit.IsStatusOk ? Brushes.Green : Brushes.Red; }
        }

        public IList<CRegNode> Modules
        {
            get;
            protected set;
        }

        public bool CanCreateRequest
        {
            get;
            protected set;
        }

        /// <summary>
        /// Read from saved settings on every access. Its value picks both the help text wording and
        /// which command is offered.
        /// </summary>
        public bool UserRequestSent
        {
            get { return Properties.Settings.Default.USER_REQUEST_SENT; }
        }

        public string TextOfHelpRegistration
        {
            get
            {
                return string.Format("для {0} программы нажмите", UserRequestSent ? "активации" : "регистрации");
            }
        }

        public ICommand CommandOfHelpRegistration
        {

            get
            {
                // With the online-license flag set, returns CreateRequest until a request is
                // flagged as sent, then ApplyKey. With the flag clear it always returns RegApp.
                if (GALRIRIX.FA.License.LicenseOnline.Controllers.LicenseOnlinePublicController.UseIronKeyRegistration)
                    return UserRequestSent ? ConfigCommands.ApplyKey : ConfigCommands.CreateRequest;
                else
                    return ConfigCommands.RegApp;
            }
        }

        public bool IsBackgroundDownloadUpdate
        {
            get { return Properties.Settings.Default.IS_BACKGROUND_UPDATE; }
            set
            {
                // Saved at once, so the choice persists without a separate save step.
                Properties.Settings.Default.IS_BACKGROUND_UPDATE = value;
                Properties.Settings.Default.Save();
            }
        }

        #region ctor

        public SConfig()
        {
            ObjectForEdit = Home.Instance;
        }

        #endregion

        /// <summary>
        /// Init must run before Update so that the modules and database status read from Home are
        /// current.
        /// </summary>
        protected override void LoadData()
        {
            // Загрузка регистрационных данных
            Home.Instance.Init();
            // Обновление экрана
            Update();
        }

        public void Update()
        {
            Modules = Home.Instance.GetModules();
            DbStatus = Home.Instance.StatusDB;
            IsDBNeedUpdateSup = DbStatus == BaseHome.MSG_DB_NEEDUPDATE_SUP;

            DbStatusColor = Home.Instance.IsValidDBVersion ? Brushes.Green : Brushes.Red;

            // Assigning through the setter also calls Settings.Save, re-saving the value just
            // read.
            IsBackgroundDownloadUpdate = Properties.Settings.Default.IS_BACKGROUND_UPDATE;

            try
            {
                // A request can be created for a current or an old database version. If either
                // check throws, the error is logged and the database status shows the error
                // message in red.
                CanCreateRequest = Home.Instance.IsValidDBVersion || Home.Instance.IsOldDBVersion;
            }
            catch (Exception e)
            {
                _log.Error("Ошибка загрузки данных об управляющих", e);
                DbStatus = BaseHome.MSG_ERROR;
                DbStatusColor = Brushes.Red;
            }

            // The properties set above use protected auto-setters that raise no notification, so
            // each is announced here for bindings to refresh.
            OnPropertyChanged("CanCreateRequest");
            OnPropertyChanged("Managers");
            OnPropertyChanged("Modules");
            OnPropertyChanged("ColorStatus");
            OnPropertyChanged("Status");
            OnPropertyChanged("DbPath");
            OnPropertyChanged("DbStatus");
            OnPropertyChanged("DbStatusColor");
            OnPropertyChanged("EmailReadable");
            OnPropertyChanged("IsDBNeedUpdateSup");
            OnPropertyChanged("IsNeedReg");
        }

        private static ILog _log = LogManager.GetLogger(typeof(SConfig));
    }
}
