/*
 * Byte-sized status of a document template with fixed values 0 to 3, where None is the default
 * zero value and its empty Description caption makes it display as blank.
 */
namespace GALRIRIX.BLL
{
    public enum DocTemplateState : byte
    {
        [System.ComponentModel.Description("")]
        None = 0,
        [System.ComponentModel.Description("Нет на диске")]
        Unavailable = 1,
        [System.ComponentModel.Description("Клонирование запрещено")]
        Unclonable = 2,
        [System.ComponentModel.Description("Системный")]
        System = 3
    }
}
