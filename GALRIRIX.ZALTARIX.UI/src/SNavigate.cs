using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Состояние навигационной области (VNavigate). Переход назад, вперёд и к списку финанализов
    /// выполняют команды главного окна, их клавиши заданы в самих командах.
    /// </summary>
    public class SNavigate : SBaseState
    {
        /// <summary>
        /// Клавиши навигации задаются командами главного окна (CmdNavigationServiceBack/Forward).
        /// </summary>
        public void InitKeyBinding()
        {
        }

        /// <summary>
        /// Фоновое задание ленты новостей: лента (WNews, FANews) в эту сборку не входит.
        /// </summary>
        public void InitJob()
        {
        }
    }
}
