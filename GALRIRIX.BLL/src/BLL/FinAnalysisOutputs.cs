using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Вывод по одному коэффициенту: рекомендуемый (по шаблону), выбранный пользователем и шаблон,
    /// из которого выбранный вывод получен
    /// </summary>
    public class ВыводПоКоэффициенту
    {
        public string ВыводРекомендуемый { get; set; }
        public string ВыводВыбранный { get; set; }
        public string OutputReportTemplate { get; set; }
    }

    /// <summary>
    /// Выводы финансового анализа: по каждому коэффициенту (ключ - свойство CPeriod) и общие выводы.
    /// Хранится в CFinAnalysis.Outputs (см. FinAnalysisOutputs_Serializer).
    /// </summary>
    public class FinAnalysisOutputs
    {
        public FinAnalysisOutputs()
        {
            Outputs = new Dictionary<string, ВыводПоКоэффициенту>();
        }

        /// <summary>
        /// Рекомендуемые выводы по значениям коэффициентов за периоды (в порядке дат)
        /// </summary>
        public FinAnalysisOutputs(Dictionary<string, IList<ComplexFactorValue>> factorValues) : this()
        {
            foreach (var factor in factorValues)
            {
                var output = new ВыводПоКоэффициенту();
                var форма = factor.Value.Count == 0 ? null : ИнтерпретацияКоэффициентов.ФормаГрафикаКоэффициента(factor.Key, factor.Value);
                if (форма != null)
                {
                    output.OutputReportTemplate = ИнтерпретацияКоэффициентов.ИнтерпретацияПоКоду[factor.Key][форма.Value].Full;
                    output.ВыводРекомендуемый = ИнтерпретацияКоэффициентов.ВыводПоЗначениямКоэффициентов(factor.Key, factor.Value);
                }
                Outputs.Add(factor.Key, output);
            }
        }

        public Dictionary<string, ВыводПоКоэффициенту> Outputs { get; set; }

        /// <summary>
        /// Вывод по коэффициенту или null, если его нет
        /// </summary>
        public ВыводПоКоэффициенту this[string key]
        {
            get
            {
                ВыводПоКоэффициенту output;
                return Outputs.TryGetValue(key, out output) ? output : null;
            }
        }

        public string FinAnalysisOutput1 { get; set; }
        public string FinAnalysisOutput2 { get; set; }
        public string FinAnalysisOutput3 { get; set; }

        public FYesNo? AvailablePayment { get; set; }
        public FYesNo? PayExpenses { get; set; }
        public FRecoveryProcedure? RecoveryProcedure { get; set; }
    }

    /// <summary>
    /// Выводы хранятся как JSON. Пустая строка или прежний (не JSON) формат дают пустые выводы,
    /// которые затем заново рассчитываются.
    /// </summary>
    public static class FinAnalysisOutputs_Serializer
    {
        public static string Serialize(FinAnalysisOutputs outputs)
        {
            return JsonConvert.SerializeObject(outputs);
        }

        public static FinAnalysisOutputs DeSerialize(string outputs)
        {
            if (!IsJson(outputs))
                return new FinAnalysisOutputs();
            return JsonConvert.DeserializeObject<FinAnalysisOutputs>(outputs);
        }

        public static bool IsJson(string outputs)
        {
            return !string.IsNullOrEmpty(outputs) && outputs.TrimStart().StartsWith("{");
        }
    }
}
