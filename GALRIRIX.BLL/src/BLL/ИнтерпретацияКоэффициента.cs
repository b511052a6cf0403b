using System;
using System.Collections.Generic;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Текст вывода по коэффициенту: полный (шаблон с #ДАТА# и #ЗНАЧЕНИЕ#) и краткий (название варианта)
    /// </summary>
    [Serializable]
    public class ТекстВывода
    {
        public string Full { get; set; }
        public string Short { get; set; }
    }

    /// <summary>
    /// Интерпретация коэффициента: нормальный диапазон Min..Max или одно пороговое значение Norma,
    /// и тексты выводов по формам графика
    /// </summary>
    public class ИнтерпретацияКоэффициента
    {
        public string Code { get; private set; }
        public decimal Min { get; private set; }
        public decimal Max { get; private set; }
        public decimal Norma { get; private set; }
        public bool ЕстьТолькоNorma { get; private set; }
        public Dictionary<ФормаГрафика, ТекстВывода> Outputs { get; private set; }

        public ИнтерпретацияКоэффициента(string code, decimal min, decimal max, Dictionary<ФормаГрафика, ТекстВывода> outputs)
        {
            Code = code;
            Min = min;
            Max = max;
            Outputs = outputs;
        }

        public ИнтерпретацияКоэффициента(string code, decimal norma, Dictionary<ФормаГрафика, ТекстВывода> outputs)
        {
            Code = code;
            Norma = norma;
            ЕстьТолькоNorma = true;
            Outputs = outputs;
        }

        public ТекстВывода this[ФормаГрафика форма]
        {
            get { return Outputs[форма]; }
        }
    }
}
