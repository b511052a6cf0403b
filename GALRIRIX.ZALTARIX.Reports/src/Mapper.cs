/*
 * Converts business values into strings and hands them to report attributes through
 * IAttribute.Eval for the elements' _Eval methods. Null strings become empty, nullable dates fall
 * back to DateTime.MinValue before formatting, and amounts equal to CPeriod.INFINITY print as the
 * dash constant in the short and long currency forms.
 */
using System;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.ReportLib;
using GALRIRIX.ReportLib.OfficeAddin;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.Reports
{
	/// <summary>
	/// Маппер маппинга значений отчёта на значения объектов контекста.
	/// </summary>
	internal sealed class Mapper
	{
		/// <summary>
		/// Substitutes string.Empty for null, so the attribute always receives a non-null string.
		/// </summary>
		public static void Eval(GALRIRIX.ReportLib.IAttribute attr, string value)
		{
			attr.Eval(value == null ? string.Empty : value);
		}

		public static void EvalDate(GALRIRIX.ReportLib.IAttribute attr, DateTime date)
		{
			attr.Eval(GALRIRIX.BLL.Formatters.FormatDate(date));
		}

		/// <summary>
		/// A null date becomes DateTime.MinValue, so the output is whatever FormatDate gives for
		/// that value, not a blank.
		/// </summary>
		public static void EvalDate(GALRIRIX.ReportLib.IAttribute attr, DateTime? date)
		{
			attr.Eval(GALRIRIX.BLL.Formatters.FormatDate(date ?? DateTime.MinValue));
		}

		public static void EvalDateTime(GALRIRIX.ReportLib.IAttribute attr, DateTime date)
		{
			attr.Eval(GALRIRIX.BLL.Formatters.FormatDateTime(date));
		}

		public static void EvalDateTime(GALRIRIX.ReportLib.IAttribute attr, DateTime? date)
		{
			attr.Eval(GALRIRIX.BLL.Formatters.FormatDateTime(date ?? DateTime.MinValue));
		}
		public static void EvalDateLong(GALRIRIX.ReportLib.IAttribute attr, DateTime? date)
		{
			attr.Eval(GALRIRIX.BLL.Formatters.FormatDateLong(date ?? DateTime.MinValue));
		}

		public const string DATE = "«__» _____ 20__";

		public const string DATETIME = "«__»_____________ 20__ р. в __ г __ хв";

		/// <summary>
		/// Откормить значением суммы.
		/// </summary>
		public static void EvalCurrency(IAttribute attr, decimal value)
		{
			// A new converter is created on each call; the symbol is added and the culture comes
			// from Locale.Instance.
			CurrencyConverter converter = new CurrencyConverter();
			converter.AddCurrencySymbol = true;
			attr.Eval(converter.Convert(value, typeof(string), null, Locale.Instance.Culture) as string);
		}

		/// <summary>
		/// Откормить значением суммы в краткой форме.
		/// </summary>
		public static void EvalCurrencyShort(IAttribute attr, decimal value)
		{
			// The sentinel is checked before conversion, so it appears as the dash instead of a
			// number.
			if (value == BLL.CPeriod.INFINITY)
			{
				attr.Eval(INFINITY);
				return;
			}

			CurrencyConverter converter = new CurrencyConverter();
			converter.AddCurrencySymbol = false;
			attr.Eval(converter.Convert(value, typeof(string), null, Locale.Instance.Culture) as string);
		}

		/// <summary>
		/// Откормить знаением суммы в развёрнутой
		/// форме.
		/// </summary>
		public static void EvalCurrencyLong(IAttribute attr, decimal value)
		{
			// Uses three decimals and the current thread culture, for example 1234.5 becomes
			// "1234.500" under a dot-separator culture; no currency symbol is added.
			attr.Eval(value == BLL.CPeriod.INFINITY ? INFINITY : value.ToString("0.000"));
		}

		public static void EvalCurrency(IAttribute attr, decimal value, bool longformat)
		{
			if (longformat)
			{
				EvalCurrencyLong(attr, value);
			}
			else
			{
				EvalCurrencyShort(attr, value);
			}
		}

		public static void EvalBoolean(IAttribute attr, bool value)
		{
			attr.Eval(BLL.Formatters.FormatBoolean(value));
		}

		/// <summary>
		/// Встроить и откормить сведения о контрагенте
		/// </summary>
		public static void EvalParty(Element e, BLL.CParty party, string name, string desc)
		{
			// A null party appends no child at all.
			if (party == null)
			{
				return;
			}

			e.AppendChild(new EParty(party.UnProxy as BLL.CParty, name, desc));
		}

		public const string INFINITY = "—";
		public const string TEXT = "_______";
		private Mapper()
		{
		}
	}
}
