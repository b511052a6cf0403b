using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// List "add" command bound to Insert on VGridBase. The base Executed only raises a
	/// not-implemented alert, so each concrete add command must override it.
	/// </summary>
	public class CmdAdd : BaseCommand
	{
		public CmdAdd()
			: this("Добавить")
		{
		}

		/// <summary>
		/// Has a protected setter so subclasses can record the id of the object they created.
		/// </summary>
		public System.Guid CreatedId { get; protected set; }

		public CmdAdd(string name)
			: base(
				"AddObject", name, typeof(VGridBase), new InputGestureCollection(new KeyGesture[] { new KeyGesture(Key.Insert) })
			)
		{
		}

		/// <summary>
		/// The state of the grid that runs the command, as in CmdGridCtx.
		/// </summary>
		protected T MyState<T>(object sender)
		{
			return sender is VGridBase ? (T)(object)(sender as VGridBase).State : default(T);
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Alert.NotImplemented();
		}
	}
}
