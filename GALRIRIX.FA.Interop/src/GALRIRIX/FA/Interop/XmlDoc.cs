using System;
using System.Linq;
using System.Xml;

namespace GALRIRIX.FA.Interop
{
    /// <summary>
    /// Файл бухгалтерской отчетности в формате ФНС (выгрузка 1С): Файл/Документ с разделами Баланс и ПрибУб.
    /// Отчетный год и единица сумм берутся из атрибутов ОтчетГод и ОКЕИ элемента Документ.
    /// Файл читается при первом обращении к Document; ошибка чтения выбрасывается оттуда.
    /// </summary>
    public class XmlDoc
    {
        private XmlDocument _document;

        public XmlDoc(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public Exception Error { get; set; }

        public int Year { get; private set; }

        /// <summary>
        /// Единица сумм файла в рублях: ОКЕИ 383 - рубли, 384 - тысячи рублей, 385 - миллионы рублей
        /// </summary>
        public decimal Multiplier1C { get; private set; }

        public XmlDocument Document
        {
            get
            {
                if (_document == null) Load();
                return _document;
            }
        }

        private void Load()
        {
            var document = new XmlDocument();
            document.Load(Path);

            var header = document.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name.ToLower() == "документ");
            if (header != null)
            {
                Year = int.Parse(header.GetAttribute("ОтчетГод"));
                switch (header.GetAttribute("ОКЕИ"))
                {
                    case "383":
                        Multiplier1C = 1;
                        break;
                    case "385":
                        Multiplier1C = 1000000;
                        break;
                    default:
                        Multiplier1C = 1000;
                        break;
                }
            }
            _document = document;
        }
    }
}
