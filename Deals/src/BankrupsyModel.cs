/*
 * Root object serialized to and from the JSON stored on the analysis; its property names are the
 * JSON keys, so renaming one changes the stored format and leaves older JSON without that value on
 * deserialization. It implements INotifyPropertyChanged, but the auto-properties do not call
 * OnPropertyChanged, so the event fires only when that method is called.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Deals
{
    /// <summary>
    /// Главная модель
    /// </summary>
    public class BankrupsyModel : INotifyPropertyChanged
    {
        public bool highlightReplacement
        {
            get; set;
        }

        public АУ АУ
        {
            get; set;
        }

        public СРО СРО
        {
            get; set;
        }

        public Суд Суд
        {
            get; set;
        }

        public CоставлениеЗаключения CоставлениеЗаключения
        {
            get; set;
        }

        public ДелоОБанкротстве ДелоОБанкротстве
        {
            get; set;
        }

        public Должник Должник
        {
            get; set;
        }

        public ПериодИсследования ПериодИсследования
        {
            get; set;
        }

        /// <summary>
        /// Holds CFinAnalysis.Step as text.
        /// </summary>
        public string РазмерЕдиничногоПериода
        {
            get; set;
        }

        public List<ЕдиничныйПериод> ЕдиничныйПериод
        {
            get; set;
        }

        /// <summary>
        /// Null when built by the parameterless FillModel; set by ImportDeals or carried over by
        /// FeelModel.
        /// </summary>
        public List<Сделки> Сделки
        {
            get; set;
        }

        public ПризнакиПред ПризнакиПред
        {
            get; set;
        }

        public ПризнакиФикт ПризнакиФикт
        {
            get; set;
        }

        /// <summary>
        /// Sum of the b1700 values over all analysis periods.
        /// </summary>
        public decimal Задолженность
        {
            get; set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
