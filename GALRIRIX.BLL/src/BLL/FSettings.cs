/*
 * Facade for the program settings record. GetSettings loads the CSettings rows and returns the
 * first one, or null when there are none. The setter method writes two replacement flags onto a
 * given settings object and persists it through the base Save.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;

namespace GALRIRIX.BLL
{
    public class FSettings : BaseFacade
    {
        public FSettings(BaseHome home)
            : base(home)
        {
        }

        /// <summary>
        /// Получает настроки программы
        /// </summary>
        /// <returns>Настройки программы</returns>
        public CSettings GetSettings()
        {
            // No ordering is applied, so if several rows exist, whichever one the query returns
            // first is used.
            return Session.CreateCriteria<CSettings>().List<CSettings>().FirstOrDefault();
        }

        public void SetGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency(CSettings settings, bool isGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency, bool replaceBreakevenOnFactorOfRecoveryOrLossSolvency)
        {
            // Both flags are assigned before Save, so a single save persists them together.
            settings.IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency = isGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency;
            settings.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency = replaceBreakevenOnFactorOfRecoveryOrLossSolvency;

            Save(settings);
        }
    }
}
