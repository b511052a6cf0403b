/*
 * Lookup dialog built over a grid. The constructor connects the caller's SGridLookup to the grid
 * and to the link panels, shows a loader, and starts the worker. When the worker completes, the
 * window shows the data, an error, or a no-data panel, and reselects the remembered item. When
 * Command_ExecuteChanged fires and GetCreatedObj yields an object, that object becomes the state's
 * CurrentItem and the dialog closes with true; otherwise the data is loaded again. Escape closes
 * the dialog with false.
 */
using System.Windows;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System;
using System.Collections;
using System.Collections.Generic;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// Логика взаимодействия для WGridLookup.xaml
	/// </summary>
	public partial class WGridLookup : WLookupBase<SGridLookup>
	{
		/// <summary>
		/// The item to reselect after loading: the state's CurrentItem when the window opens, or an
		/// object returned by GetCreatedObj.
		/// </summary>
		private object _selectItem;

		public WGridLookup()
		{
			InitializeComponent();
		}

		public WGridLookup(System.Windows.FrameworkElement caller, SGridLookup state, string context, bool isBottom)
		{
			// The order matters here. LoadState, SetSize and the key handler use controls that
			// InitializeComponent creates. The completion handler is attached before Run is
			// called.
			Init(caller, state, context, isBottom);
			InitializeComponent();
			this._Grid.DataGrid.PreviewKeyDown += new KeyEventHandler(Grid_PreviewKeyDown);
			Cursor = Cursors.Wait;
			LoadState();
			_vloader.Visibility = Visibility.Visible;
			SetSize();
			this._worker.RunWorkerCompleted += _LoadDataCompleted;
			this.Run();
		}

		private void LoadState()
		{
			if (State.LookupParams.Resource != null)
			{
				// Added to the grid's merged dictionaries, so these resources apply to the grid
				// and its content.
				this._Grid.Resources.MergedDictionaries.Add(State.LookupParams.Resource);
			}
			this.DataContext = State;
			// Remembered now so that the item current at opening is selected again once the data
			// arrives.
			_selectItem = State.CurrentItem;
			_Grid.State = State;
			if (State.LookupParams.Commands != null)
			{
				// Each command gets a link in both _Links and _LinksCopy.
				foreach (BaseCommand cmd in State.LookupParams.Commands)
				{
					AddLinkToPanel(this._Links, cmd);
					AddLinkToPanel(this._LinksCopy, cmd);
				}
			}
			State.PropertyChanged += State_PropertyChanged;
		}

		void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Each time the state replaces GridInfo, this window's context is copied into it.
			if (e.PropertyName == "GridInfo" && State.GridInfo != null)
			{
				State.GridInfo.Context = _context;
			}
		}

		private void AddLinkToPanel(WrapPanel panel, BaseCommand cmd)
		{
			LinkLabel link = new LinkLabel()
			{
				Content = cmd.Text,
				Tag = cmd
			};
			link.Command = cmd;
			link.Loaded += new RoutedEventHandler(link_Loaded);
			link.Click += new RoutedEventHandler(link_Click);
			panel.Children.Add(link);
		}

		/// <summary>
		/// Enabled state is taken from the command's CanExecute with a null parameter when the link
		/// loads.
		/// </summary>
		private void link_Loaded(object sender, RoutedEventArgs e)
		{
			(sender as LinkLabel).IsEnabled = (sender as LinkLabel).Command.CanExecute(null);
		}

		/// <summary>
		/// Runs the command stored in Tag directly, with a null sender and null arguments.
		/// </summary>
		private void link_Click(object sender, RoutedEventArgs e)
		{
			((sender as LinkLabel).Tag as BaseCommand).Execute(null, null);
		}

		protected override void Command_ExecuteChanged(object sender, EventArgs e)
		{
			// Example: when a command created a record, GetCreatedObj returns it and the dialog
			// closes with that record chosen; a null result leads to a reload instead.
			_selectItem = GetCreatedObj(sender);
			if (_selectItem != null)
			{
				// SystemIdle priority delays choosing the item and closing until the dispatcher
				// has no other pending work.
				Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Invoker(() =>
				{
					State.CurrentItem = _selectItem;
					this.DialogResult = true;
					this.Close();
				}));
			}
			else
			{
				// No second load starts while the worker is busy; ShowData runs at once with
				// whatever the state holds now.
				if(!_worker.IsBusy)
					_worker.RunWorkerAsync(false);
				ShowData();
			}
		}

		protected override void PrepGetCreatedObj(out IList oldList, out IList newList)
		{
			// Returns the DataSource from before and after a synchronous State.LoadData using the
			// current arguments.
			oldList = State.DataSource;
			State.LoadData(State.Arguments);
			newList = State.DataSource;
		}

		private void _LoadDataCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Goes through the Dispatcher so the panel and selection changes run on the window's
			// thread.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
			{
				// A cancelled load shows the error panel instead of the data.
				if (e.Cancelled)
				{
					ShowError();
				}
				else
				{
					ShowData();
				}
				Cursor = Cursors.Arrow;
				if (_selectItem != null && State != null && State.DataSource != null)
				{
					// Matched with Equals, so an equal object from a fresh load is found even when
					// it is a different instance.
					object item = State.DataSource.Cast<object>().FirstOrDefault(o => o.Equals(_selectItem));
					if (item != null)
					{
						this._Grid.DataGrid.SelectedItem = item;
						this._Grid.DataGrid.CurrentItem = item;
					}
				}
			}));
		}

		private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}

		private void CanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Handled in the preview phase so the grid's own key handling never sees Escape;
			// DialogResult false tells the caller that nothing was chosen.
			if (e.Key == Key.Escape)
			{
				DialogResult = false;
				Close();
				e.Handled = true;
			}
		}

		void ShowError()
		{
			_vloader.Visibility = Visibility.Collapsed;
			_verror.Visibility = Visibility.Visible;
		}

		void ShowData()
		{
			// Every panel is hidden first, and then only the relevant ones are shown again.
			_vloader.Visibility = _verror.Visibility = _vnodata.Visibility = _Grid.Visibility = _BottomBanner.Visibility = Visibility.Collapsed;
			// Example: empty data with a bottom banner still shows the grid and the banner; empty
			// data without a banner shows the no-data panel and hides the links.
			if (State.IsDataExist || State.IsVisibleBottomBanner)
			{
				_Grid.Visibility = Visibility.Visible;    
				_Links.Visibility = Visibility.Visible;
				_BottomBanner.Visibility = State.IsVisibleBottomBanner ? Visibility.Visible : Visibility.Collapsed;
			}
			else
			{
				_vnodata.Visibility = Visibility.Visible;
				_Links.Visibility = Visibility.Collapsed;
			}
		}

	}
}
