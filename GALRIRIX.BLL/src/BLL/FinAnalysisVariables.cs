/*
 * Holds the document requisites and report table settings of an analysis as a plain object, and
 * converts any object to an XML string and back with XmlSerializer. The settings object is
 * round-tripped through Serializer, so its public read-write properties form the stored format.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using GALRIRIX.ReportGeneration.Domain;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Реквизиты документа и настройки таблиц отчета финансового анализа.
    /// Хранится в CFinAnalysis.Variables (XML, см. Serializer).
    /// </summary>
    public class FinAnalysisVariables
    {
        public DateTime? Date { get; set; }
        public string Place { get; set; }
        public string Manager { get; set; }
        public string Sro { get; set; }
        public string SroPlace { get; set; }
        public double RefinancingRate { get; set; }
        public string ArbitrationCourtName { get; set; }
        public string ArbitrationCourtNumber { get; set; }
        public string TemporaryManagerApprovedNumber { get; set; }
        public DateTime? TemporaryManagerApprovedDate { get; set; }

        /// <summary>
        /// Plain shorts fall back to 0 when absent. The nullable settings below stay null when not
        /// set, so callers can tell a missing choice from a chosen value.
        /// </summary>
        public short MaxCountPeriodsHorizontal_Balance { get; set; }
        public short MaxCountPeriodsHorizontal_Indicators { get; set; }
        public TypeTable? TypeTable_Balance { get; set; }
        public TableTextOrientation? TableTextOrientation_Balance { get; set; }
        public TableTextOrientation? TableTextOrientation_Indicators { get; set; }
        public TableOrientation? TableOrientation_Balance { get; set; }
        public TableOrientation? TableOrientation_Indicators { get; set; }
        public bool? TurnHeaderText_Balance { get; set; }
        public bool? TurnHeaderText_Indicators { get; set; }
        public bool? ShowColumnWithDeflectionBetweenPeriods { get; set; }

        /// <summary>
        /// Заменять точку безубыточности коэффициентом восстановления (утраты) платежеспособности;
        /// null - не задано для анализа
        /// </summary>
        public bool? ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency { get; set; }
    }

    /// <summary>
    /// XML-сериализация объекта в строку и обратно
    /// </summary>
    public static class Serializer<T>
    {
        public static string Serialize(T obj)
        {
            using (var writer = new StringWriter())
            {
                // The writer is a StringWriter, so the XML declaration XmlSerializer writes names
                // UTF-16, not UTF-8.
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeSerialize(string xml)
        {
            // Throws if the text is not XML for type T; a null string already throws in the
            // StringReader constructor.
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
