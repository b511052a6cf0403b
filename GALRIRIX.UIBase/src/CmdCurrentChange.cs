/*
 * Grid command whose Executed does nothing; CanExecute is inherited from CmdGridCtx and follows
 * the grid's selection.
 */
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	public class CmdCurrentChange : CmdGridCtx
	{
		public CmdCurrentChange()
			: base("Текущее значение изменилось", "CmdCurrentChange")
		{
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
		}
	}
}
