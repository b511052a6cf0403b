using System;
using System.Text;
using GALRIRIX.Tpl.Parameter;

namespace GALRIRIX.Tpl
{
	/// <summary>
	/// Turns a field's value into the text that replaces it in the template.
	/// </summary>
	public interface IWriterToTemplate
	{
		string Write(IParameter value);
	}

	/// <summary>
	/// Writes a value into the RTF as it is, because the values carry RTF control words (\qr, \~,
	/// \line); only characters outside ASCII become \uN? escapes. A value that is no terminal
	/// (an object, a list) writes nothing.
	/// </summary>
	public class SimpleWriterToTemplate : IWriterToTemplate
	{
		public static readonly SimpleWriterToTemplate Instance = new SimpleWriterToTemplate();

		public string Write(IParameter value)
		{
			var terminal = value as ITerminal;
			var text = terminal == null ? string.Empty : Convert.ToString(terminal.Value);
			var result = new StringBuilder(text.Length);
			foreach (var c in text)
			{
				if (c < 128)
				{
					result.Append(c);
				}
				else
				{
					result.Append("\\u").Append((short)c).Append('?');
				}
			}
			return result.ToString();
		}
	}
}
