using System.Collections.Generic;
using GALRIRIX.Tpl.Parameter;

namespace GALRIRIX.Tpl
{
	/// <summary>
	/// A function a template calls by name.
	/// </summary>
	public interface IFunction
	{
		IParameter Invoke(IDictionary<string, IParameter> arguments);
	}

	public interface IFunctions
	{
		/// <summary>
		/// Null when no function has that name.
		/// </summary>
		IFunction GetFunctionByName(string name);
	}

	/// <summary>
	/// Функции шаблона по именам; a name can be added once.
	/// </summary>
	public class FunctionSet : IFunctions
	{
		private readonly Dictionary<string, IFunction> _functions = new Dictionary<string, IFunction>();

		public void AddFunction(string name, IFunction function)
		{
			_functions.Add(name, function);
		}

		IFunction IFunctions.GetFunctionByName(string name)
		{
			IFunction function;
			return _functions.TryGetValue(name, out function) ? function : null;
		}
	}
}
