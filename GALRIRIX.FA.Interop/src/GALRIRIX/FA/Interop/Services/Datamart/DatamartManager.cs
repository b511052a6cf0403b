/*
 * Plain data holder for one entry of the managers list, filled field by field in DatamartClient.
 */
namespace GALRIRIX.FA.Interop.Services.Datamart
{
    public class DatamartManager
    {
        public string SecondName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string INN { get; set; }
        public string EfrsbNumber { get; set; }
    }
}
