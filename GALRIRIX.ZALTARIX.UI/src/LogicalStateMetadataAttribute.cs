using System;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Идентификатор логического состояния (PresentationModel), которому соответствует класс состояния.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LogicalStateMetadataAttribute : Attribute
    {
        public LogicalStateMetadataAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
