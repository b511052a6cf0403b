/*
 * Selection-dependent grid command whose CanExecute and Executed come from CmdGridCtx.
 */
namespace GALRIRIX.UIBase
{
	public class CmdProps : CmdGridCtx
	{
		public CmdProps()
			: this("Свойства")
		{
		}

		public CmdProps(string name)
			: base("ObjectProperties", name)
		{
		}
	}
}
