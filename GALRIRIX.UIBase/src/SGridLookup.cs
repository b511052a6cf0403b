/*
 * Grid state for lookup windows. It adds lookup settings, optional placeholder and bottom-banner
 * controls, and flags that WGridLookup reads to decide which panels to show.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
	public class SGridLookup : SGridBase, ILookupState
	{
		/// <summary>
		/// Created on first read, so the getter never returns null.
		/// </summary>
		private LookupParams _lookupParams;
		public LookupParams LookupParams
		{
			get
			{
				if (_lookupParams == null)
				{
					_lookupParams = new LookupParams();
				}
				return _lookupParams;
			}
		}

		private UserControl _frameForEmpty;

		public UserControl FrameForEmpty
		{
			get { return _frameForEmpty; }
			// Also raises IsVisibleFrameForEmpty, because that flag is derived from this property
			// and has no setter of its own.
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
			// Reads Count on the inherited DataSource, so DataSource must be assigned before this
			// is read.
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

		public SGridLookup()
		{
		}

		/// <summary>
		/// Only this constructor sets a title; the parameterless one leaves LookupTitle null.
		/// </summary>
		public SGridLookup(string title)
		{
			this.LookupParams.LookupTitle = title;
		}
	}
}
