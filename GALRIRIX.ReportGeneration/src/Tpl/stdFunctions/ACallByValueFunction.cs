using System.Collections.Generic;
using GALRIRIX.Tpl.Parameter;

namespace GALRIRIX.Tpl.stdFunctions
{
	/// <summary>
	/// A function that gets its arguments as values: the Applicator resolves each argument (a
	/// JSON path or a number) before the call, a missing path as null.
	/// </summary>
	public abstract class ACallByValueFunction : IFunction
	{
		public abstract IParameter Invoke(IDictionary<string, IParameter> arguments);
	}
}
