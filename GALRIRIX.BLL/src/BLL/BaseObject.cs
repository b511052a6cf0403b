using System;
using System.Collections.Generic;
namespace GALRIRIX.BLL
{
    public class BaseObject : System.ComponentModel.INotifyPropertyChanged
    {
        public virtual Guid Id { get; set; }

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual string LastComment { get; protected set; }

        // обертка для не проинициализированного объекта. Т.е. реальный объект или пустая обертка. 
        // Объект прошедший через реализует метод возвращения реального объекта
        // Используется, например, во всех объектах, у которых есть ссылки на объект FDocumentBase
        public virtual BaseObject UnProxy { get; protected set; }

        /// <summary>
        /// An empty Guid marks an object that has not been saved; DeleteInternal relies on this.
        /// </summary>
        public virtual bool IsUnsaved { get { return Id == Guid.Empty; } }

        public virtual bool IsCommentsChanged { get { return !string.IsNullOrEmpty(LastComment); } }

        public virtual string TypeReadable { get { return "Общая информация"; } }

        public BaseObject()
        {
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public virtual bool IsDeletable()
        {
            return true;
        }

        /// <summary>
        /// Two unsaved objects are equal only when they are the same instance. Objects with an Id
        /// are equal when their Ids match.
        /// </summary>
        override public bool Equals(object obj)
        {
            BaseObject ent = obj as BaseObject;

            if ((ent == null) || ((Id == Guid.Empty) && (ent.Id == Guid.Empty)))
                return base.Equals(obj);

            return (Id == ent.Id);
        }

        /// <summary>
        /// The hash code changes once an Id is assigned, so an unsaved object must not be placed in
        /// a hash set before it is saved.
        /// </summary>
        override public int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public virtual void Comment(string comment)
        {
            LastComment = comment;
        }

        public static string GetDescription(Enum val)
        {
            return Formatters.FormatEnum(val);
        }

        protected string FormatDate(DateTime? date)
        {
            if (date != null)
                return ((DateTime)date).ToString("d", System.Globalization.CultureInfo.CurrentCulture);
            else
                return string.Empty;
        }

        /// <summary>
        /// Формирует имя с постфиксом, удаляя лишние символы
        /// </summary>
        /// <remarks>
        /// В процессе работы вычислялось имя до формирования "1-го Варианта"
        ///     такой подход давал ошибку записи при совпадении в 50 символов.
        /// Теперь мы сразу формируем требуемое имя с учетом постфикса.
        /// </remarks>
        /// <param name="name">Имя</param>
        /// <param name="postfix">Постфикс</param>
        /// <param name="maxLength">Максимальная длина</param>
        protected string FormatPostfixName(string name, string postfix, int maxLength)
        {
            // Example: name of 48 characters, postfix of 5 and maxLength 50. The total is 53, so 3
            // characters are cut from name, giving 45 + 5 = 50.
            int nameLength = name.Length + postfix.Length;
            if (nameLength > maxLength)
                name = name.Remove(name.Length - (nameLength - maxLength));
            return name + postfix;
        }
    }
}
