/*
 * Wraps a WPF Frame's navigation history in routed commands. The abstract base keeps the frame
 * passed to its constructor. Each subclass answers CanExecute from the frame's current state and
 * performs one navigation in Executed. Back and forward register keyboard gestures in their
 * constructors. Home compares the frame's current page with the analysis list page and hands the
 * navigation to another command.
 */
using GALRIRIX.UIBase;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI
{
    public abstract class CmdNavigationService : BaseCommand
    {
        protected Frame Frame { get; private set; }

        public CmdNavigationService(Frame frame)
        {
            Frame = frame;
        }


    }


    public class CmdNavigationServiceBack : CmdNavigationService
    {
        public CmdNavigationServiceBack(Frame frame)
            : base(frame)
        {
            // Going back is bound to Ctrl+Left and to Backspace with no modifier.
            InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Control));
            InputGestures.Add(new KeyGesture(Key.Back, ModifierKeys.None));
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Frame.CanGoBack;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // CanGoBack is checked again so that calling Executed with an empty back history does
            // nothing, since GoBack would throw in that case.
            if (Frame.CanGoBack) Frame.GoBack();
        }
    }

    public class CmdNavigationServiceForward : CmdNavigationService
    {
        public CmdNavigationServiceForward(Frame frame)
            : base(frame)
        {
            InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Control));
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Frame.CanGoForward;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Frame.CanGoForward) Frame.GoForward();
        }
    }



    public class CmdNavigationServiceHome : CmdNavigationService
    {
        public CmdNavigationServiceHome(Frame frame)
            : base(frame)
        {
        }

     

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Home is disabled while the frame already shows the analysis list. This is a Uri
            // equality check against that node's PageUri.
            e.CanExecute = Frame.Source != Navigation.PFinAnalysisList.PageUri;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A new CmdGoFinAnaliz receives the same sender and event args and does the
            // navigation, so this command's own frame is not used here.
            new CmdGoFinAnaliz().Executed(sender, e);
        }
    }
}
