/*
 * Tree lookup for multiple selection; after CheckedItems is edited in place, UpdateCheckedItems
 * raises its change notice.
 */
using System.Collections;
using System.Collections.Generic;

namespace GALRIRIX.UIBase
{
	public class SMultiTreeLookup : STreeLookup
	{
		public IList CheckedItems { get; set; }

		public SMultiTreeLookup()
		{
		}

		/// <summary>
		/// Only this constructor creates the list; the parameterless one leaves CheckedItems null.
		/// </summary>
		public SMultiTreeLookup(string title) : base(title)
		{
			CheckedItems = new List<object>();
		}

		public void UpdateCheckedItems()
		{
			OnPropertyChanged("CheckedItems");
		}
	}
}
