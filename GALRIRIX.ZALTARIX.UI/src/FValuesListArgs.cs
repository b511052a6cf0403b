/*
 * Serializable tab arguments carrying a period Guid; the parameterless constructor leaves PeriodId
 * as Guid.Empty.
 */
namespace GALRIRIX.ZALTARIX.UI
{
    using System;
    using GALRIRIX.BLL;
    using GALRIRIX.UIBase;

    [Serializable]
    public class FValuesListArgs : Arguments
    {
        public FValuesListArgs()
        {
            
        }

        public FValuesListArgs(Guid periodId)
        {
            PeriodId = periodId;
        }

        public Guid PeriodId { get; set; }
    }
}
