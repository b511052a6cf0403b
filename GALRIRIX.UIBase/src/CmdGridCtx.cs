/*
 * Base class for commands aimed at a VGridBase whose state is an SGridBase; CanExecute enables the
 * command from that state's IsSelected flag.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	public class CmdGridCtx : BaseCommand
	{
		public CmdGridCtx(string text, string name)
			: base(text, name, typeof(VGridBase))
		{
		}

		public CmdGridCtx(string text, string name, InputGestureCollection shortcuts)
			: base(text, name, typeof(VGridBase), shortcuts)
		{
		}

		/// <summary>
		/// The cast through object lets any T be requested; it returns default(T) when the sender
		/// is not a VGridBase.
		/// </summary>
		protected T MyState<T>(object sender)
		{
			return sender is VGridBase ? (T)(object)(sender as VGridBase).State : default(T);
		}

		/// <summary>
		/// Checks the state's type first, so MyState is only used when its cast will succeed.
		/// </summary>
		protected bool IsInContext<T>(object sender)
		{
			return sender is VGridBase && (sender as VGridBase).State != null && (object)(sender as VGridBase).State is T;
		}

		/// <summary>
		/// When the sender's state is not an SGridBase, e.CanExecute is left as it was.
		/// </summary>
		public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsInContext<SGridBase>(sender))
			{
				e.CanExecute = this.MyState<SGridBase>(sender).IsSelected;
			}
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Alert.NotImplemented();
		}
	}
}
