/*
 * The contacts page of the party dialogs; it only loads its XAML and supplies a fixed title.
 */
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	public partial class VContacts
	{
		public override string Title
		{
			get
			{
				return "Контактная информация";
			}
		}
		
		public VContacts()
        {
            this.InitializeComponent();
        }
	}
}
