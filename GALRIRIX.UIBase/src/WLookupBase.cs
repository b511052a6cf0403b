/*
 * Base class for pop-up lookup windows bound to a state object of type T. A subclass calls Init,
 * then SetSize and Run. Init hooks the window events, finds the owner window and attaches the
 * state's commands. SetSize restores the saved size, and the first SizeChanged places the window
 * next to the calling control. Run loads the state's data on a BackgroundWorker and reports
 * failures through the dispatcher. On closing the layout is saved, and on close the command
 * handlers are removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using System.Collections;
using System.Windows.Media;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
    public class WLookupBase<T> : Window
        where T : SBaseState, ILookupState, new()
    {
        /// <summary>
        /// Per-type logger, used below for connection failures during loading.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger(typeof(WLookupBase<T>));

        public T State { get; private set; }

        /// <summary>
        /// Shared with subclasses: they attach RunWorkerCompleted and may start it again with
        /// false, which skips the load in _LoadData.
        /// </summary>
        protected BackgroundWorker _worker = new BackgroundWorker();
        /// <summary>
        /// Set only by SetSize, and WLookupBase_Closing calls Save on it, so SetSize must run
        /// before the window can close.
        /// </summary>
        protected ConfigLayoutLookup _cfg;
        protected FrameworkElement _caller;
        /// <summary>
        /// When true, the first resize right-aligns the window with its owner below the caller
        /// instead of trying the anchors in SetPosition.
        /// </summary>
        protected bool _isBottom;
        protected string _context;

        /// <summary>
        /// Gap kept from the primary screen edges, in device-independent units.
        /// </summary>
        protected const double MARGIN = 10;
        /// <summary>
        /// Gap between the calling control and the lookup when docked beside it.
        /// </summary>
        protected const double MARGIN_CALLER = 2;

        /// <summary>
        /// Set after the first SizeChanged so the window is placed only once and is not moved by
        /// later user resizes.
        /// </summary>
        private bool _isFirstResize;

        /// <summary>
        /// Must run before any method that reads State or _caller. AddCommands reads
        /// State.LookupParams, so State is assigned before it.
        /// </summary>
        protected void Init(FrameworkElement caller, T state, string context, bool isBottom)
        {
            // Registers the window for the debug-only live-instance count kept by WeakReferences.
            WeakReferences.Instance.Add(this);

            this.Closing += WLookupBase_Closing;
            this.Closed += WLookupBase_Closed;
            this.SizeChanged += WGridLookup_SizeChanged;
            this.State = state;
            this._caller = caller;
            this._isBottom = isBottom;
            this._context = context;
            // The owner is the window that contains the caller. The bottom placement in
            // WGridLookup_SizeChanged reads Owner.Left and Owner.ActualWidth.
            this.Owner = WPFParentFinder.TryFindParent<Window>(_caller);

            AddCommands();
        }

        protected virtual void Command_ExecuteChanged(object sender, EventArgs e) { }

        /// <summary>
        /// The layout config is keyed by the state's runtime type name, with LookupParams.Width and
        /// Height passed in. Restore then applies it to the window.
        /// </summary>
        protected void SetSize()
        {
            _cfg = AppConfig.Instance.HostConfig.PopLookupCfg(this.State.GetType().Name, this.State.LookupParams.Width, this.State.LookupParams.Height);
            _cfg.Restore(this);

            // Clamps the restored size so the window never exceeds the primary screen minus
            // MARGIN, for example at most 1910 wide on a 1920-wide screen.
            this.Width = Math.Min(this.Width, SystemParameters.FullPrimaryScreenWidth - MARGIN);
            this.Height = Math.Min(this.Height, SystemParameters.FullPrimaryScreenHeight - MARGIN);
        }

        /// <summary>
        /// Tries the anchors in a fixed order: below and left-aligned, then to the right and
        /// centred, then above and left-aligned. The first one that fits the screen, after shifting
        /// along its free axis, wins. If none fits, Left and Top keep their current values.
        /// </summary>
        private void SetPosition()
        {
            List<LookupAnchor> anchorList = new List<LookupAnchor>();

            anchorList.Add(new LookupAnchor { Dock = Dock.Bottom, Alignment = LookupAlignment.Left });
            anchorList.Add(new LookupAnchor { Dock = Dock.Right, Alignment = LookupAlignment.Center });
            anchorList.Add(new LookupAnchor { Dock = Dock.Top, Alignment = LookupAlignment.Left });

            // Uses the actual rendered size, which is why this runs from SizeChanged rather than
            // from the constructor.
            Size lookupSize = new Size(ActualWidth, ActualHeight);
            foreach (var anchor in anchorList)
            {
                var position = GetPosition(lookupSize, anchor);
                if (IsValidPosition(ref position, anchor))
                {
                    this.Left = position.X;
                    this.Top = position.Y;
                    return;
                }
            }
        }

        /// <summary>
        /// Computes the lookup rectangle for one anchor. For vertical docks, Left and Right
        /// alignment mean the top and bottom edges. Example: a caller at (100,200) of size 150x24,
        /// docked Bottom and aligned Left, gives Y = 200+24+2 = 226 and X = 100.
        /// </summary>
        private Rect GetPosition(Size size_lookup, LookupAnchor anchor)
        {
            // Maps the point in LookupParams.ScreenCoordinates from the caller's space to screen
            // pixels. The next lines convert it to device-independent units so it matches
            // SystemParameters and Window.Left/Top.
            var caller_pos = _caller.PointToScreen(State.LookupParams.ScreenCoordinates);
            var caller_source = PresentationSource.FromVisual(_caller);
            caller_pos = caller_source.CompositionTarget.TransformFromDevice.Transform(caller_pos);
            Size caller_size = _caller.RenderSize;

            Point pos_lookup = new Point();

            switch (anchor.Dock)
            {
                case Dock.Bottom:
                    pos_lookup.Y = caller_pos.Y + caller_size.Height + MARGIN_CALLER;
                    switch (anchor.Alignment)
                    {
                        case LookupAlignment.Center:
                            pos_lookup.X = (caller_pos.X + caller_size.Width / 2) - (size_lookup.Width / 2);
                            break;
                        case LookupAlignment.Left:
                            pos_lookup.X = caller_pos.X;
                            break;
                        case LookupAlignment.Right:
                            pos_lookup.X = caller_pos.X + caller_size.Width - size_lookup.Width;
                            break;

                    }
                    break;

                case Dock.Top:
                    pos_lookup.Y = caller_pos.Y - size_lookup.Height - MARGIN_CALLER;
                    switch (anchor.Alignment)
                    {
                        case LookupAlignment.Center:
                            pos_lookup.X = (caller_pos.X + caller_size.Width / 2) - (size_lookup.Width / 2);
                            break;
                        case LookupAlignment.Left:
                            pos_lookup.X = caller_pos.X;
                            break;
                        case LookupAlignment.Right:
                            pos_lookup.X = caller_pos.X + caller_size.Width - size_lookup.Width;
                            break;

                    }
                    break;

                case Dock.Left:
                    pos_lookup.X = caller_pos.X - size_lookup.Width - MARGIN_CALLER;
                    switch (anchor.Alignment)
                    {
                        case LookupAlignment.Center:
                            pos_lookup.Y = (caller_pos.Y + caller_size.Height / 2) - (size_lookup.Height / 2);
                            break;
                        case LookupAlignment.Left:
                            pos_lookup.Y = caller_pos.Y;
                            break;
                        case LookupAlignment.Right:
                            pos_lookup.Y = caller_pos.Y + caller_size.Height - size_lookup.Height;
                            break;

                    }
                    break;

                case Dock.Right:
                    pos_lookup.X = caller_pos.X + caller_size.Width + MARGIN_CALLER;
                    switch (anchor.Alignment)
                    {
                        case LookupAlignment.Center:
                            pos_lookup.Y = (caller_pos.Y + caller_size.Height / 2) - (size_lookup.Height / 2);
                            break;
                        case LookupAlignment.Left:
                            pos_lookup.Y = caller_pos.Y;
                            break;
                        case LookupAlignment.Right:
                            pos_lookup.Y = caller_pos.Y + caller_size.Height - size_lookup.Height;
                            break;

                    }
                    break;
            }

            return new Rect(pos_lookup, size_lookup);
        }

        /// <summary>
        /// Returns true if the rectangle fits inside the screen inset by MARGIN on every side, and
        /// then writes the possibly shifted rectangle back through ref. For Top and Bottom docks
        /// only X may be shifted, and for Left and Right only Y. Example: screen width 1920 gives a
        /// usable range of 10 to 1910. A rect at X=1800 with width 300 ends at 2100, so X moves to
        /// 1610 and it fits.
        /// </summary>
        private bool IsValidPosition(ref Rect rect_lookup, LookupAnchor anchor)
        {
            bool result = false;

            var rect_checked = rect_lookup;
            var rect_screen = new Rect(MARGIN, MARGIN, SystemParameters.FullPrimaryScreenWidth - 2 * MARGIN, SystemParameters.FullPrimaryScreenHeight - 2 * MARGIN);

            if (rect_screen.Contains(rect_checked))
            {
                result = true;
            }
            else if (anchor.AnchorY)
            {
                if (rect_checked.Left < rect_screen.Left)
                {
                    rect_checked.X = rect_screen.Left;
                }
                if (rect_checked.Right > rect_screen.Right)
                {
                    rect_checked.X = rect_screen.Right - rect_checked.Width;
                }

                result = rect_screen.Contains(rect_checked);
            }
            else
            {
                if (rect_checked.Top < rect_screen.Top)
                {
                    rect_checked.Y = rect_screen.Top;
                }
                if (rect_checked.Bottom > rect_screen.Bottom)
                {
                    rect_checked.Y = rect_screen.Bottom - rect_checked.Height;
                }

                result = rect_screen.Contains(rect_checked);
            }

            // The caller's rect is changed only on success, so a failed anchor leaves the input as
            // it was for the next attempt.
            if (result)
            {
                rect_lookup = rect_checked;
            }
            return result;
        }

        #region Size and position

        private void WGridLookup_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_isFirstResize)
            {
                if (!_isBottom)
                {
                    SetPosition();
                }
                else
                {
                    // Bottom mode: the right edge lines up with the owner's right edge. For
                    // example, owner Left 100 and ActualWidth 800 with Width 300 give Left 600.
                    // The top sits 5 units below the caller and is never above MARGIN.
                    var screen = _caller.PointToScreen(State.LookupParams.ScreenCoordinates);
                    var source = PresentationSource.FromVisual(_caller);

                    var p = source.CompositionTarget.TransformFromDevice.Transform(screen);

                    var left_of_dad = Owner.Left + Owner.ActualWidth;

                    Left = left_of_dad - this.Width;

                    Top = Math.Max(MARGIN, p.Y + _caller.ActualHeight + 5);
                }

                _isFirstResize = true;
            }
        }

        #endregion

        #region Run

        /// <summary>
        /// The DoWork handler is added on each call, so each call adds another subscription. The
        /// worker is started only if it is idle, with true, which asks _LoadData to actually load.
        /// </summary>
        protected void Run()
        {
            _worker.DoWork += _LoadData;
            _worker.WorkerSupportsCancellation = true;

            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync(true);
            }
        }

        /// <summary>
        /// Runs on a worker thread, so alerts are queued on the window's dispatcher. An exception
        /// is caught and not rethrown. Setting e.Cancel makes the completed handler see Cancelled
        /// rather than an Error.
        /// </summary>
        private void _LoadData(object sender, DoWorkEventArgs e)
        {
            try
            {
                bool firstargument = (bool)e.Argument;
                if (firstargument)
                {
                    State.LoadData(State.Arguments);
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                // Only an exact trimmed message match is logged and shown as a database warning on
                // the main window. Every other exception is shown as an error alert and not
                // logged.
                if (ex.Message.Trim() == "cannot open connection")
                {
                    _log.Error(ex);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
                        {
                            Alert.Warning(Application.Current.MainWindow, "База данных не найдена или повреждена");
                        }));
                }
                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
                    {
                        Alert.Error(ex);
                    }));
                }
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Detaches the command handlers and clears the resource dictionary reference kept in
        /// LookupParams.
        /// </summary>
        protected virtual void WLookupBase_Closed(object sender, EventArgs e)
        {
            RemoveCommands();
            State.LookupParams.Resource = null;
        }

        protected virtual void WLookupBase_Closing(object sender, CancelEventArgs e)
        {
            _cfg.Save(this);
        }

        /// <summary>
        /// Adds both explicit bindings and the bindings of the commands to this window. Removing
        /// the handler before adding it keeps a single subscription if the same command is already
        /// hooked. Each bound command is cast to BaseCommand.
        /// </summary>
        private void AddCommands()
        {
            if (State.LookupParams.CommandBindings != null)
            {
                foreach (CommandBinding cb in State.LookupParams.CommandBindings)
                {
                    this.CommandBindings.Add(cb);
                    (cb.Command as BaseCommand).ExecuteChanged -= Command_ExecuteChanged;
                    (cb.Command as BaseCommand).ExecuteChanged += Command_ExecuteChanged;
                }
            }

            if (State.LookupParams.Commands != null)
            {
                foreach (BaseCommand cmd in State.LookupParams.Commands)
                {
                    this.CommandBindings.Add(cmd.Binding);
                    cmd.ExecuteChanged -= Command_ExecuteChanged;
                    cmd.ExecuteChanged += Command_ExecuteChanged;
                }
            }
        }

        /// <summary>
        /// Unhooks the same handlers AddCommands attached, then clears every binding on the window,
        /// including any a subclass added itself.
        /// </summary>
        private void RemoveCommands()
        {
            if (State.LookupParams.CommandBindings != null)
            {
                foreach (CommandBinding cb in State.LookupParams.CommandBindings)
                {
                    (cb.Command as BaseCommand).ExecuteChanged -= Command_ExecuteChanged;
                }
            }

            if (State.LookupParams.Commands != null)
            {
                foreach (BaseCommand cmd in State.LookupParams.Commands)
                {
                    cmd.ExecuteChanged -= Command_ExecuteChanged;
                }
            }

            CommandBindings.Clear();
        }
        #endregion

        #region Get created obj

        /// <summary>
        /// Subclasses return snapshots of the items before and after a reload. The default returns
        /// nulls, which makes GetCreatedObj return null.
        /// </summary>
        protected virtual void PrepGetCreatedObj(out IList oldList, out IList newList) { oldList = null; newList = null; }

        /// <summary>
        /// Finds the object created by a command. It first looks up CmdAdd.CreatedId in the new
        /// list. If that fails, it takes the first item of the new list missing from the old one.
        /// It returns null if no list was supplied or nothing new is found.
        /// </summary>
        protected object GetCreatedObj(object sender)
        {
            object createdObj = null;
            IList oldList, newList;

            PrepGetCreatedObj(out oldList, out newList);

            if (oldList == null || newList == null)
            {
                return null;
            }

            var cmd = (sender as CmdAdd);
            if (cmd != null && cmd.CreatedId != Guid.Empty)
            {
                createdObj = FindObj(newList, cmd.CreatedId);
            }

            if (createdObj != null)
            {
                return createdObj;
            }

            foreach (var item in newList)
            {
                if (!oldList.Contains(item))
                {
                    createdObj = item;
                    break;
                }
            }

            return createdObj;
        }

        /// <summary>
        /// Matching is by hash code only: it returns the first item whose GetHashCode equals the
        /// Guid's hash code, or null.
        /// </summary>
        protected object FindObj(IList list, Guid id)
        {
            var code = id.GetHashCode();
            foreach (var item in list)
            {
                if (item.GetHashCode() == code)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
    }

    /// <summary>
    /// One placement option tried by SetPosition: which side of the caller to dock on and how to
    /// align along that side.
    /// </summary>
    internal class LookupAnchor
    {
        public Dock Dock { get; set; }
        public LookupAlignment Alignment { get; set; }

        /// <summary>
        /// True for Left and Right docks, where the X position is fixed and only Y may be shifted
        /// to fit. AnchorY covers Top and Bottom, where only X may be shifted.
        /// </summary>
        public bool AnchorX
        {
            get
            {
                return Dock == Dock.Left || Dock == Dock.Right;
            }
        }

        public bool AnchorY
        {
            get
            {
                return !AnchorX;
            }
        }
    }
}
