/*
 * Holds dated numeric values for charts. Period is one date and value pair, and PeriodList is a
 * list of them that also carries border color, line pattern and width for drawing the series.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using Xceed.Chart.GraphicsCore;


namespace GALRIRIX.ReportGeneration.Utils
{
	public class Period
	{
        public virtual DateTime Date { get; set; }
		public virtual double Value { get; set; }
		
	}

	public class PeriodList : List<Period>
	{
		/// <summary>
		/// Defaults are black, solid and width 1; the collection constructor copies the items but
		/// keeps these defaults.
		/// </summary>
		private Color _BorderColor = Color.Black;
		private LinePattern _BorderPattern = LinePattern.Solid;
		private int _BorderWidth = 1;

		public PeriodList(IEnumerable<Period> collection) : base(collection)
		{

		}

		public PeriodList()
		{
			
		}

		public Color BorderColor
		{
			get
			{
				return this._BorderColor;
			}
			set
			{
				this._BorderColor = value;
			}
		}

		
		public LinePattern BorderPattern
		{
			get
			{
				return this._BorderPattern;
			}
			set
			{
				this._BorderPattern = value;
			}
		}


		public int BorderWidth
		{
			get
			{
				return this._BorderWidth;
			}
			set
			{
				this._BorderWidth = value;
			}
		}
	}
	
}
