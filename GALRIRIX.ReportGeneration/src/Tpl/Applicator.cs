using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using GALRIRIX.Tpl.Fragment;
using GALRIRIX.Tpl.Parameter;
using Object = GALRIRIX.Tpl.Parameter.Object;

namespace GALRIRIX.Tpl
{
	/// <summary>
	/// Заполняет RTF-шаблон данными из JSON-файла. A field is written &lt;%Name(arg, ...)%&gt;:
	/// Prop(path) prints the value at a dotted path of the JSON (for example Insolvent.Name); any
	/// other name calls the function registered under it, with each argument (a path or a number)
	/// replaced by its value.
	/// </summary>
	public class Applicator
	{
		private static readonly Regex _field = new Regex(@"<%\s*(\w+)\s*\(([^)]*)\)\s*%>");

		private Stack<IParameter> _fragments;
		private ErrorTextResolver _errorTextResolver;
		private int _errorCount;

		public FunctionSet Functions { get; } = new FunctionSet();

		public IWriterToTemplate TemplateWriter { get; set; }

		/// <summary>
		/// Ход применения шаблона: each failed field is listed under the number its error text got.
		/// </summary>
		public StringBuilder Log { get; } = new StringBuilder();

		/// <summary>
		/// Must run before Apply: paths are looked up in the fragment on top of the stack, and a
		/// field that fails prints the resolver's text.
		/// </summary>
		public void InitFragmentStack(ErrorTextResolver errorTextResolver)
		{
			_errorTextResolver = errorTextResolver;
			_fragments = new Stack<IParameter>();
		}

		public void Apply(string tplPath, string jsonPath, string outFile)
		{
			var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
			_fragments.Push(ToParameter(serializer.DeserializeObject(File.ReadAllText(jsonPath))));
			try
			{
				var fields = 0;
				var text = _field.Replace(File.ReadAllText(tplPath), match =>
				{
					fields++;
					return Evaluate(match.Groups[1].Value, match.Groups[2].Value);
				});
				File.WriteAllText(outFile, text);
				Log.AppendFormat("{0} -> {1}: полей {2}, ошибок {3}", tplPath, outFile, fields, _errorCount).AppendLine();
			}
			finally
			{
				_fragments.Pop();
			}
		}

		private string Evaluate(string name, string argumentText)
		{
			var arguments = new Dictionary<string, IParameter>();
			foreach (var argument in argumentText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				arguments.Add(arguments.Count.ToString(), Resolve(argument.Trim()));
			}

			if (name == "Prop")
			{
				return arguments.Count == 1 && arguments["0"] != null
					? TemplateWriter.Write(arguments["0"])
					: Error(string.Format("Prop: ключ '{0}' не найден", argumentText.Trim()));
			}

			var function = ((IFunctions)Functions).GetFunctionByName(name);
			return function == null
				? Error(string.Format("функция '{0}' не найдена", name))
				: TemplateWriter.Write(function.Invoke(arguments));
		}

		private string Error(string message)
		{
			Log.AppendFormat("{0}: {1}", ++_errorCount, message).AppendLine();
			return _errorTextResolver.GetTextError(_errorCount);
		}

		/// <summary>
		/// A number stands for itself; anything else is a dotted path, null when a key is missing.
		/// </summary>
		private IParameter Resolve(string argument)
		{
			double number;
			if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return new Terminal(number);
			}

			IParameter current = _fragments.Peek();
			foreach (var key in argument.Split('.'))
			{
				var obj = current as Object;
				if (obj == null || !obj.TryGetValue(key, out current))
				{
					return null;
				}
			}
			return current;
		}

		private static IParameter ToParameter(object value)
		{
			var dictionary = value as IDictionary<string, object>;
			if (dictionary != null)
			{
				var obj = new Object();
				foreach (var pair in dictionary)
				{
					obj.Add(pair.Key, ToParameter(pair.Value));
				}
				return obj;
			}

			var array = value as object[];
			if (array != null)
			{
				var collection = new Collection();
				collection.AddRange(array.Select(ToParameter));
				return collection;
			}

			return new Terminal(value);
		}
	}
}
