/*
 * Keeps application-wide state in a lazily created singleton: the business Home that lookups
 * query, a party-finding callback, the product version and a Deptors node. Instance creates the
 * object on first access, and later calls return that same object.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using log4net;

using GALRIRIX.BLL;
using GALRIRIX.UIBase;


namespace GALRIRIX.UIKernel
{
    public delegate BaseObject FindObject(FrameworkElement sender, BaseObject current); 
    public class Settings
    {
        protected static ILog _log = LogManager.GetLogger(typeof(Settings));

        #region Приложение
        static private Settings _instance = null;
        static public Settings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Settings();
                }
                return _instance; 
            }
        }
        
        #endregion

        #region Системные справочники
        /// <summary>
        /// Static, so this callback is shared across the application rather than kept on the
        /// Instance object.
        /// </summary>
        static public FindObject FindParty; 
        #endregion

        public Settings()
        {
        }

        /// <summary>
        /// SDeptorLookup.LoadData reads PartyFacade from here, so Home must be set before that
        /// lookup loads.
        /// </summary>
        public BaseHome Home { get; set; }
        static public Version PRODUCT_VERSION = null;


        static public Node Deptors = null;
    }
}
