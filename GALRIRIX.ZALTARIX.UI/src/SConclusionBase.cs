/*
 * Base for the conclusion dialogs over a CFinAnalysis. It deserializes the stored outputs once
 * into a cached FinAnalysisOutputs object, lets subclasses change that object, and writes it back
 * through SaveOutputs. The three GetConclusionForOutput helpers turn an answer into a fixed
 * sentence.
 */
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SConclusionBase : SDialog<CFinAnalysis>
    {
        private FinAnalysisOutputs _Outputs;
        /// <summary>
        /// Deserialized only on first read and then cached, so edits accumulate on this object and
        /// reach ObjectForEdit only when SaveOutputs runs.
        /// </summary>
        protected FinAnalysisOutputs Outputs
        {
            get
            {
                if (_Outputs == null)
                {
                    _Outputs = FinAnalysisOutputs_Serializer.DeSerialize(ObjectForEdit.Outputs);
                }

                return _Outputs;
            }
        }

        protected void SaveOutputs()
        {
            ObjectForEdit.Outputs = FinAnalysisOutputs_Serializer.Serialize(Outputs);
        }

        /// <summary>
        /// Yes and No fill the template; any other answer, such as YourVariant, yields an empty
        /// string. The other two helpers follow the same rule.
        /// </summary>
        protected string GetConclusionForOutput1(FYesNo ap)
        {
            var message = @"Cделать вывод о {0} восстановления платежеспособности Должника";
            if (ap == FYesNo.Yes)
            {
                return string.Format(message, "возможности");
            }
            if (ap == FYesNo.No)
            {
                return string.Format(message, "невозможности");
            }

            return string.Empty;
        }

        protected string GetConclusionForOutput2(FRecoveryProcedure rp)
        {
            var message = @"Ввести в отношении Должника процедуру {0} на основании данного документа";
            if (rp == FRecoveryProcedure.ExternalControl)
            {
                return string.Format(message, "внешнего управления");
            }
            if (rp == FRecoveryProcedure.FinancialRecovery)
            {
                return string.Format(message, "финансового оздоровления");
            }
            return string.Empty;
        }

        protected string GetConclusionForOutput3(FYesNo pe)
        {
            var message = @"Средств Должника {0} для покрытия судебных расходов и расходов на выплату вознаграждения арбитражному управляющему";

            if (pe == FYesNo.Yes)
            {
                return string.Format(message, "достаточно");
            }
            if (pe == FYesNo.No)
            {
                return string.Format(message, "недостаточно");
            }
            return string.Empty;
        }

        /// <summary>
        /// Used by SConclusionTwo when no procedure has been stored yet.
        /// </summary>
        public readonly FRecoveryProcedure DefaultRecoveryProcedure = FRecoveryProcedure.ExternalControl;
    }
}
