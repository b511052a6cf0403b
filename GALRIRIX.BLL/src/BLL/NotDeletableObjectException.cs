using System;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Объект нельзя удалить, т.к. на него ссылаются другие объекты
    /// </summary>
    public class NotDeletableObjectException : BLLException
    {
        public NotDeletableObjectException(string error)
            : base(error)
        { }
    }
}
