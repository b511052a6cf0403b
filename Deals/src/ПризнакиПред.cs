/*
 * Key and text pair; new models get key -1 and placeholder text.
 */
namespace Deals
{
    public class ПризнакиПред
    {
        public int key
        {
            get; set;
        }

        public string val
        {
            get; set;
        }
    }
}
