using GALRIRIX.FA.License.ServerLicense.Models;
using System.Collections.Generic;
using System.Management;
using System.Runtime.Serialization;

namespace GALRIRIX.FA.License.ServerLicense.DiagnosticModel
{
    [DataContract]
    public class full_info
    {
        /// <summary>
        /// Процессор
        /// </summary>
        [DataMember]
        public processor processor { get; set; }

        /// <summary>
        /// Оперативная память
        /// </summary>
        [DataMember]
        public physical_memory physical_memory { get; set; }

        /// <summary>
        /// Операционная система
        /// </summary>
        [DataMember]
        public OS OS { get; set; }

        /// <summary>
        /// Жесткий диск
        /// </summary>
        [DataMember]
        public hard_drive hard_drive { get; set; }

        /// <summary>
        /// Информация о БД
        /// </summary>
        [DataMember]
        public bd_info bd_info { get; set; }

        /// <summary>
        /// Информация о Файловом менеджере
        /// </summary>
        [DataMember]
        public fm_info fm_info { get; set; }

        /// <summary>
        /// Мониторы
        /// </summary>
        [DataMember]
        public monitors monitors { get; set; }

    }
    

    [DataContract]
    public class processor
    {
        /// <summary>
        /// Наименование
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Архитектура
        /// </summary>
        [DataMember]
        public string architecture { get; set; }

        /// <summary>
        /// Производитель
        /// </summary>
        [DataMember]
        public string manufacturer { get; set; }

        /// <summary>
        /// Тактовая частота
        /// </summary>
        [DataMember]
        public string clock_speed { get; set; }
    }

    [DataContract]
    public class physical_memory
    {
        /// <summary>
        /// Объём памяти в мегабайтах
        /// </summary>
        [DataMember]
        public string capacity { get; set; }
    }

    [DataContract]
    public class OS
    {
        /// <summary>
        /// Операционная система и версия
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Номер версии (минорный)
        /// </summary>
        [DataMember]
        public string minor_version { get; set; }

        /// <summary>
        /// Номер версии (мажорный)
        /// </summary>
        [DataMember]
        public string major_version { get; set; }
    }

    [DataContract]
    public class hard_drive
    {

        /// <summary>
        /// Модель
        /// </summary>
        [DataMember]
        public string model { get; set; }

        /// <summary>
        /// Подключен к
        /// </summary>
        [DataMember]
        public string interface_type { get; set; }

        /// <summary>
        /// Серийный номер
        /// </summary>
        [DataMember]
        public string serial_No { get; set; }
    }

    [DataContract]
    public class bd_info
    {

        /// <summary>
        /// Дата создания БД
        /// </summary>
        [DataMember]
        public string bd_create { get; set; }

        /// <summary>
        /// Дата создания последнего бэкапа
        /// </summary>
        [DataMember]
        public string backup_create { get; set; }

        /// <summary>
        /// Размер БД
        /// </summary>
        [DataMember]
        public string bd_size { get; set; }

        /// <summary>
        /// Свободное место на диске
        /// </summary>
        [DataMember]
        public string free_size_disk { get; set; }
    }

    [DataContract]
    public class fm_info
    {

        /// <summary>
        /// Дата создания Файлового менеджера
        /// </summary>
        [DataMember]
        public string fm_create { get; set; }

        /// <summary>
        /// Размер папки с файлами
        /// </summary>
        [DataMember]
        public string fm_size { get; set; }

        /// <summary>
        /// Свободное место на диске
        /// </summary>
        [DataMember]
        public string free_size_disk { get; set; }
    }

    /// <summary>
    /// Count is stored separately from monitors_list, so both must be kept in step by whoever fills
    /// this object.
    /// </summary>
    [DataContract]
    public class monitors
    {
        [DataMember]
        public int count { get; set; }

        [DataMember]
        public List<monitor> monitors_list { get; set; }
    }

    /// <summary>
    /// Has no DataContract attribute, so when serialized inside monitors all its public properties
    /// are written under their own names.
    /// </summary>
    public class monitor
    {
        public string name { get; set; }

        public bool primary{ get; set; }

        public string resolution { get; set; }

        public string scale { get; set; }
    }


}
