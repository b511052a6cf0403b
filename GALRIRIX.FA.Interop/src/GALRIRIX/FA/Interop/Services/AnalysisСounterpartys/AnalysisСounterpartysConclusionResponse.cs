namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys
{
    /// <summary>
    /// Вывод одной проверки контрагента. Нейтральный вывод (нет данных) не имеет текста.
    /// </summary>
    public class AnalysisСounterpartysConclusionResponse
    {
        public string Text { get; set; }

        /// <summary>
        /// Отрицательный вывод, дающий контрагенту признак (аффилированность, недобросовестность)
        /// </summary>
        public bool IsNegative { get; set; }
    }
}
