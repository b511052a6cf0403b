using System;
using System.Globalization;
using System.Windows.Data;
using GALRIRIX.FA.Interop;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// Конвертер объектов SyncObject
	/// </summary>
	public class SyncObjectConverter : IValueConverter
	{
		/// <summary>
		/// Преобразовать из модели в окно
		/// </summary>
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Sync objects are shown by their Name, and any other value passes through unchanged.
			if (value is SyncObject)
			{
				return ((SyncObject)value).Name;
			}

			return value;
		}

		/// <summary>
		/// Преобразовать из окна в модель
		/// </summary>
		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is SyncObject)
			{
				return value;
			}

			// Binding.DoNothing leaves the source untouched when the input, such as typed text, is
			// not a SyncObject.
			return Binding.DoNothing;
		}
	}
}
