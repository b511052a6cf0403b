/*
 * Describes a page section: a title and the code sections are looked up by.
 */
namespace GALRIRIX.UIBase
{
    public class PageSectionDesc
    {
        public string Title
        {
            get;
            set;
        }

        public string Code
        {
            get;
            set;
        }
    }

}
