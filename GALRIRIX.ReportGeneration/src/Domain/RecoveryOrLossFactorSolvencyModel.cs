using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Коэффициент восстановления (утраты) платежеспособности по периодам и вывод по нему.
    /// </summary>
    public class RecoveryOrLossFactorSolvencyModel
    {
        /// <summary>
        /// Истина - коэффициент восстановления, ложь - коэффициент утраты.
        /// </summary>
        public bool IsFactorRecovery { get; set; }

        /// <summary>
        /// Значения по датам периодов (дата в виде строки).
        /// </summary>
        public IEnumerable<KeyValuePair<string, decimal>> Values { get; set; }

        public decimal ValueForLastPeriod { get; set; }

        public string Conclusion { get; set; }
    }
}
