/*
 * State object for dialogs that edit one object of type T; setting ObjectForEdit raises change
 * notifications under the EOBJECT and ETITLE names. VDialog calls CreateNewObject on Loaded when
 * the dialog is a creator.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Xceed.Wpf.DataGrid;


namespace GALRIRIX.UIBase
{
	/// <summary>
	/// Базовое состояние для типизированных диалогов
	/// </summary>
	/// <typeparam name="T">тип редактируемого объекта</typeparam>
	public class SDialog<T> : SBaseState, ISCreator, IObjectForEdit<T>
	{
		private T _o;

		public T ObjectForEdit
		{
			get { return _o; }
			set
			{
				_o = value;
				OnPropertyChanged(EOBJECT);
				OnPropertyChanged(ETITLE);
			}
		}

		public SDialog() { }

		public virtual void CreateNewObject()
		{
		}

		public void AddPropertyChangedNotify(PropertyChangedEventHandler handler)
		{
			INotifyPropertyChanged ntf = ObjectForEdit as INotifyPropertyChanged;
			// Removing the handler first keeps it from being attached twice when this method is
			// called more than once.
			ntf.PropertyChanged -= new PropertyChangedEventHandler(handler);
			ntf.PropertyChanged += new PropertyChangedEventHandler(handler);
		}
	}
}
