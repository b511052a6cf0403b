/*
 * Case number and decision date, the date formatted or empty.
 */
namespace Deals
{
    public class ДелоОБанкротстве
    {
        public string ДатаВынесРешения
        {
            get; set;
        }

        public string Номер
        {
            get; set;
        }
    }
}
