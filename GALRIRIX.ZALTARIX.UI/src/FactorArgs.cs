/*
 * Serializable arguments carrying a complex factor and a financial analysis id; the parameterless
 * constructor leaves Factor null and the id Guid.Empty.
 */
using System;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    [Serializable()]
    public class FactorArgs : Arguments
    {
        public ComplexFactorInfo Factor { get; set; }
        public Guid FinAnalysisId { get; set; }

        public FactorArgs()
        {

        }

        public FactorArgs(ComplexFactorInfo factor, Guid finId)
        {
            this.Factor = factor;
            this.FinAnalysisId = finId;
        }
    }
}
