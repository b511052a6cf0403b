// Stand-in for mathview (not served): the expression tree a parsed formula gives.
using System.Collections.Generic;

namespace mathview.Expressions
{
    /// <summary>
    /// A node of a parsed formula.
    /// </summary>
    public abstract class ExpressionBase
    {
    }

    /// <summary>
    /// Plain text: a word, a number, an operator or a space.
    /// </summary>
    public class TextExpression : ExpressionBase
    {
        public TextExpression(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>
    /// Expressions written one after another.
    /// </summary>
    public class RowExpression : ExpressionBase
    {
        public RowExpression(IList<ExpressionBase> items)
        {
            Items = items;
        }

        public IList<ExpressionBase> Items { get; private set; }
    }

    /// <summary>
    /// \frac{numerator}{denominator}.
    /// </summary>
    public class FractionExpression : ExpressionBase
    {
        public FractionExpression(ExpressionBase numerator, ExpressionBase denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public ExpressionBase Numerator { get; private set; }

        public ExpressionBase Denominator { get; private set; }
    }
}
