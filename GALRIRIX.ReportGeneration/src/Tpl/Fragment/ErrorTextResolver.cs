namespace GALRIRIX.Tpl.Fragment
{
	/// <summary>
	/// Gives the text printed in place of a field that failed (a key missing in Prop, an unknown
	/// function); number is the error's number in the Applicator's Log.
	/// </summary>
	public class ErrorTextResolver
	{
		public virtual string GetTextError(int number)
		{
			return string.Format("[error {0}]", number);
		}
	}
}
