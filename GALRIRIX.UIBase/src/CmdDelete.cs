/*
 * Grid command bound to the Delete key; CanExecute and Executed both come from CmdGridCtx.
 */
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	public class CmdDelete : CmdGridCtx
	{
		public CmdDelete()
			: this("Удалить")
		{
		}

		public CmdDelete(string name)
			: base("Delete", name, new InputGestureCollection(new KeyGesture[] { new KeyGesture(Key.Delete) }))
		{
		}
	}
}
