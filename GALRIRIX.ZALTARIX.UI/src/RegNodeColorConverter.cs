/*
 * Converts an application registration status string into the brush used for a node in the
 * configuration window. The activated status gives green, not activated gives gray, and "manager
 * not found in the database" gives red.
 */
using System.Windows.Media;
using System.Windows;
using GALRIRIX.UIKernel;


namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// Конвертер статуса приложения для отображения цвета в узле
	/// окна Конфигурации для приложения.
	/// </summary>
	public class RegNodeColorConverter : 
        CommonColorConverter
	{
        public override Brush GetColorStatus(
            FrameworkElement ob,
            string status,
            Brush oldBrush
        )
        {
            switch (status)
            {
                case "активирован":
                    return Brushes.Green;
                case "не активирован":
                    return Brushes.Gray;
                case "управляющий не найден в базе":
                    return Brushes.Red;
            }
            // Any other status, including null, gives null rather than the oldBrush that was
            // passed in.
            return null;
        }
	}
}
