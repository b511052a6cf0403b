using System.Collections.Generic;

namespace GALRIRIX.Tpl.Parameter
{
	/// <summary>
	/// A value of the template data: a terminal, an object or a collection.
	/// </summary>
	public interface IParameter
	{
	}

	public interface ITerminal : IParameter
	{
		object Value { get; }
	}

	public interface IObject : IParameter, IEnumerable<KeyValuePair<string, IParameter>>
	{
	}

	/// <summary>
	/// A single value (string, number, bool or null).
	/// </summary>
	public class Terminal : ITerminal
	{
		public Terminal(object value)
		{
			Value = value;
		}

		public object Value { get; }
	}

	/// <summary>
	/// Ready template text (RTF) that a function returns.
	/// </summary>
	public class DirectText : Terminal
	{
		public DirectText(string text) : base(text)
		{
		}
	}

	/// <summary>
	/// A JSON array.
	/// </summary>
	public class Collection : List<IParameter>, IParameter
	{
	}

	/// <summary>
	/// A JSON object: its keys with their values.
	/// </summary>
	public class Object : Dictionary<string, IParameter>, IObject
	{
	}
}
