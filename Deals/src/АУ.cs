/*
 * Manager data from the user's variables; ДатаУтверждения is a formatted date or empty.
 */
namespace Deals
{
    /// <summary>
    /// Арбитражный управляющий
    /// </summary>
    public class АУ
    {
        public string Имя
        {
            get; set;
        }

        public string НомерОпределения
        {
            get; set;
        }

        public string ДатаУтверждения
        {
            get; set;
        }
    }
}
