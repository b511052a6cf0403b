/*
 * Plain data holder for one arbitration manager linked to a debtor. Client fills it field by field
 * from the service's АУ records, so each string is stored exactly as received and may be null.
 */
namespace DatamartClient.Models
{
    public class DatamartManager
    {
        /// <summary>
        /// Фамилия
        /// </summary>
        public string SecondName { get; set; }

        /// <summary>
        ///Имя
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Отчество
        /// </summary>
        public string MiddleName { get; set; }

        /// <summary>
        /// ИНН
        /// </summary>
        public string INN { get; set; }


        /// <summary>
        /// Регистрационный номер в ЕФРСБ
        /// </summary>
        public string EfrsbNumber { get; set; }
    }
}
