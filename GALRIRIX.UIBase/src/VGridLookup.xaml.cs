/*
 * View for a grid lookup; MyState returns the state as an SGridLookup, or null for any other state
 * type.
 */
namespace GALRIRIX.UIBase
{
	public partial class VGridLookup : VBase
	{
		public SGridLookup MyState
		{
			get { return State as SGridLookup; }
		}
		public VGridLookup()
		{
			InitializeComponent();
		}
	}
}
