/*
 * Carries one asset object of a counterparty: group id, Name and Gname, three price values,
 * quantity with its unit, and the Exclude, Mortagee and FromDatamart flags.
 */
using System;
using System.Runtime.CompilerServices;
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.FA.Interop.Services.Master.Models {
	public class MassObjectModel {

		public Guid GroupID {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public double PriceBalance {
			get;
			set;
		}

		public double PricePermanent {
			get;
			set;
		}

		public double PriceEstimation {
			get;
			set;
		}

		public bool Exclude {
			get;
			set;
		}

		public bool Mortagee {
			get;
			set;
		}

		public double Quantity {
			get;
			set;
		}

		public string Unit {
			get;
			set;
		}
		public string Gname
		{
			get;
			set;
		}
		public bool FromDatamart { get; set; }

	}
}
