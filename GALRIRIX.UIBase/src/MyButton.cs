using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// The program's button; its look comes from the program's styles.
    /// </summary>
    public class MyButton : Button
    {
    }

    /// <summary>
    /// The check box that expands or collapses a grid group.
    /// </summary>
    public class CheckBoxExpandGroup : CheckBox
    {
    }
}
