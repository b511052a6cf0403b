/*
 * Tree lookup state that holds a list of FooViewModel wrappers. It tracks the current selection in
 * two linked forms, the raw object and its wrapper. Setting either one updates the other, so a
 * view can bind to whichever form it uses. It also carries the same placeholder and banner
 * properties as SGridLookup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;

namespace GALRIRIX.UIBase
{
	public class STreeLookup : SBaseState, ILookupState
	{
		public LookupParams LookupParams { get; set; }

		private object _currentItem = null;

		public object CurrentItem
		{
			get
			{
				return _currentItem;
			}
			set
			{
				SetCurrentItem(value);
			}
		}

		/// <summary>
		/// Public backing field of CurrentViewItem; writing it directly skips the update of
		/// _currentItem that the property setter performs.
		/// </summary>
		public FooViewModel _currentViewItem = null;

		public FooViewModel CurrentViewItem
		{
			get
			{
				return _currentViewItem;
			}
			set
			{
				SetCurrentViewItem(value);
			}
		}

		private UserControl _frameForEmpty;

		public UserControl FrameForEmpty
		{
			get { return _frameForEmpty; }
			set
			{
				_frameForEmpty = value;
				OnPropertyChanged("FrameForEmpty");
				OnPropertyChanged("IsVisibleFrameForEmpty");
			}
		}

		private UserControl _bottomBanner;

		public UserControl BottomBanner
		{
			get { return _bottomBanner; }
			set
			{
				_bottomBanner = value;
				OnPropertyChanged("BottomBanner");
				OnPropertyChanged("IsVisibleBottomBanner");
			}
		}

		public bool IsDataExist
		{
			// Reads DataSource.Count, and DataSource stays null until it is assigned.
			get { return DataSource.Count > 0; }
		}

		public bool IsVisibleFrameForEmpty
		{
			get { return FrameForEmpty != null; }
		}

		public bool IsVisibleBottomBanner
		{
			get { return BottomBanner != null; }
		}

		protected List<FooViewModel> _dataSource;

		public List<FooViewModel> DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				_dataSource = value;
				OnPropertyChanged("DataSource");
			}
		}


		public STreeLookup()
		{ 
		}

		/// <summary>
		/// Only this constructor creates LookupParams; the parameterless one leaves it null.
		/// </summary>
		public STreeLookup(string title)
		{
			this.LookupParams = new LookupParams();
			this.LookupParams.LookupTitle = title;
		}

		private void SetCurrentViewItem(FooViewModel item)
		{
			_currentViewItem = item;
			// The raw object is taken from the wrapper's Object property; a null wrapper clears
			// both.
			_currentItem = item == null ? null : item.Object;
		}
		private void SetCurrentItem(object item)
		{
			_currentItem = item;
			// Takes the first wrapper whose Object compares == to the item, not Equals. If
			// DataSource is null or nothing matches, the wrapper becomes null while _currentItem
			// keeps the new value. Example: setting an object that is not in DataSource leaves
			// CurrentViewItem null.
			_currentViewItem = (DataSource == null || item == null) ? null : DataSource.FirstOrDefault<FooViewModel>(t => t.Object == item);
		}


	}
}
