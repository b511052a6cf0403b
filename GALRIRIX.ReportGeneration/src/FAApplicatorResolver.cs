using GALRIRIX.Tpl.Fragment;

namespace GALRIRIX.ReportGeneration
{
	/// <summary>
	/// Обработчик собитыя, когда в функцию Prop 
	/// передали ключ, которого нет в резолвере
	/// </summary>
	class FAApplicatorResolver : ErrorTextResolver
	{
		public override string GetTextError( int number )
		{
			// Any key missing from the resolver prints as a blank line in the document, so the
			// report still builds and the gap can be filled by hand.
			return "_____________";
		}
	}
}
