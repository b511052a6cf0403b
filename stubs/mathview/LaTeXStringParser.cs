// Stand-in for mathview (not served): parses the LaTeX subset of the factor formulas
// (\frac{..}{..}, groups in braces, \space, plain text) into an expression tree.
using System;
using System.Collections.Generic;
using System.Text;
using mathview.Expressions;

namespace mathview.Parsers.LaTeX
{
    public class LaTeXStringParser
    {
        public LaTeXStringParser()
        {
            DefaultEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// Encoding of formula text read as bytes.
        /// </summary>
        public Encoding DefaultEncoding { get; set; }

        public ExpressionBase Parse(string latex)
        {
            int position = 0;
            ExpressionBase result = ParseRow(latex ?? string.Empty, ref position, false);
            if (position < (latex ?? string.Empty).Length)
            {
                throw new FormatException(string.Format("Unexpected '}}' at {0}", position));
            }
            return result;
        }

        /// <summary>
        /// Reads up to the end of the text or, inside a group, up to its closing brace.
        /// </summary>
        private ExpressionBase ParseRow(string text, ref int position, bool inGroup)
        {
            var items = new List<ExpressionBase>();
            var plain = new StringBuilder();
            while (position < text.Length)
            {
                char c = text[position];
                if (c == '}')
                {
                    if (!inGroup)
                    {
                        break;
                    }
                    position++;
                    Flush(plain, items);
                    return Row(items);
                }
                if (c == '{')
                {
                    position++;
                    Flush(plain, items);
                    items.Add(ParseRow(text, ref position, true));
                    continue;
                }
                if (c == '\\')
                {
                    string command = ReadCommand(text, ref position);
                    if (command == "frac")
                    {
                        Flush(plain, items);
                        ExpressionBase numerator = ParseArgument(text, ref position);
                        ExpressionBase denominator = ParseArgument(text, ref position);
                        items.Add(new FractionExpression(numerator, denominator));
                    }
                    else if (command == "space")
                    {
                        plain.Append(' ');
                    }
                    else
                    {
                        plain.Append(command.Length == 1 ? command : "\\" + command);
                    }
                    continue;
                }
                plain.Append(c);
                position++;
            }
            if (inGroup)
            {
                throw new FormatException("Missing '}'");
            }
            Flush(plain, items);
            return Row(items);
        }

        private ExpressionBase ParseArgument(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
            if (position >= text.Length)
            {
                throw new FormatException("\\frac needs two arguments");
            }
            if (text[position] == '{')
            {
                position++;
                return ParseRow(text, ref position, true);
            }
            return new TextExpression(text[position++].ToString());
        }

        /// <summary>
        /// A command is a backslash and letters, or a backslash and one other character.
        /// </summary>
        private static string ReadCommand(string text, ref int position)
        {
            position++;
            int start = position;
            while (position < text.Length && char.IsLetter(text[position]))
            {
                position++;
            }
            if (position == start && position < text.Length)
            {
                position++;
            }
            return text.Substring(start, position - start);
        }

        private static void Flush(StringBuilder plain, List<ExpressionBase> items)
        {
            if (plain.Length > 0)
            {
                items.Add(new TextExpression(plain.ToString()));
                plain.Clear();
            }
        }

        /// <summary>
        /// Adjacent texts, e.g. a word and a {\space} group, become one text.
        /// </summary>
        private static ExpressionBase Row(List<ExpressionBase> items)
        {
            var merged = new List<ExpressionBase>();
            foreach (ExpressionBase item in items)
            {
                var last = merged.Count == 0 ? null : merged[merged.Count - 1] as TextExpression;
                var text = item as TextExpression;
                if (last != null && text != null)
                    merged[merged.Count - 1] = new TextExpression(last.Text + text.Text);
                else
                    merged.Add(item);
            }
            return merged.Count == 1 ? merged[0] : new RowExpression(merged);
        }
    }
}
