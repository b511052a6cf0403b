/*
 * Settings a lookup window is set up with. WGridLookup merges Resource into its grid and turns
 * each entry of Commands into a link.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	public class LookupParams
	{
		public string LookupTitle { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }

		public virtual List<BaseCommand> Commands { get; set; }

		public virtual ResourceDictionary Resource { get; set; }

		public virtual CommandBindingCollection CommandBindings { get; set; }

		/// <summary>
		/// Starts at (0,0), so an unset position reads as the screen origin.
		/// </summary>
		protected Point _screenCoordinates = new Point(0,0);
		public Point ScreenCoordinates
		{
			get { return _screenCoordinates; }
			set { _screenCoordinates = value; }
		}
	}
}
