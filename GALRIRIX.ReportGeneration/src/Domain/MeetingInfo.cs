namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Информация о собрании. Nothing fills it yet, so it goes into the report as an empty object.
    /// </summary>
    public class MeetingInfo
    {
    }
}
