#region Using Directives


#endregion

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// One entry of the search column menu. A null FieldName gives a title-only entry, and an empty
    /// Title makes AddMenuItem skip the entry.
    /// </summary>
    public class SearchControlField
    {
        /// <summary>
        /// Заголовок.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Поле для поиска.
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }

        /// <summary>
        /// Создает новый экземпляр класса.
        /// </summary>
        /// <param name="title">Наименование колонки.</param>
        /// <param name="name_filed">Поля для поиска.</param>
        public SearchControlField(string title, string name_filed)
        {
            Title = title;
            FieldName = name_filed;
        }
    }
}
