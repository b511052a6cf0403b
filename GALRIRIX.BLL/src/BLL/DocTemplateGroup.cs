/*
 * Byte-sized categories for document templates: System is 0, Custom is 1 and Blank is 2, and each
 * member carries a display caption in its Description attribute.
 */
namespace GALRIRIX.BLL
{
    public enum DocTemplateGroup:byte
    {
        [System.ComponentModel.Description("Системные")]
        System = (byte)0,
        [System.ComponentModel.Description("Пользовательские")]
        Custom = (byte)1,
        [System.ComponentModel.Description("Бланки")]
        Blank = (byte)2,
    }
}
