/*
 * Carries two boolean flags through public virtual properties and has no logic of its own.
 */
using Iesi.Collections.Generic;

namespace GALRIRIX.BLL
{
    public class CSettings : BaseObject
    {
        public virtual bool IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency { get; set; }
        public virtual bool ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency { get; set; }
    }
}
