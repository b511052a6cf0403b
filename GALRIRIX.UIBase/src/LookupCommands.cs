/*
 * Shared commands for lookup windows. There are two stubs that keep the Insert and Delete key
 * bindings of CmdAdd and CmdDelete but do nothing. The third command selects the current row and
 * closes the lookup dialog with a positive result.
 */
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	public class LookupCommands
	{
		/// <summary>
		/// Static fields, so every lookup window shares the same instances.
		/// </summary>
		public static CmdLookupStub1 CmdNop1 = new CmdLookupStub1();

		public static CmdLookupStub2 CmdNop2 = new CmdLookupStub2();

		public static CmdSelectObject CmdSelect = new CmdSelectObject();
	}

	public class CmdLookupStub1 : CmdAdd
	{
		public CmdLookupStub1()
			: base("Ничего не делать")
		{
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
		}
	}

	public class CmdLookupStub2 : CmdDelete
	{
		public CmdLookupStub2()
			: base("Ничего не делать")
		{
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
		}
	}

	public class CmdSelectObject : CmdProps
	{
		public CmdSelectObject()
			: base("Выбрать текущий объект")
		{
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Acts only for grids whose state is an SGridLookup; setting DialogResult to true
			// makes the dialog report a confirmed choice to the code that opened it.
			if (IsInContext<SGridLookup>(sender))
			{
				Window wnd = WPFParentFinder.TryFindParent<Window>(sender as DependencyObject);
				wnd.DialogResult = true;
				wnd.Close();
			}
		}
	}
}
