/*
 * Holds one estate object entry: its name, group fields, three prices, Exclude and Mortagee flags
 * and quantity, filled by MLoader and serialized to JSON.
 */
using System;

namespace GALRIRIX.FA.Interop
{
	public class ItemsListModel
	{
		public Guid GroupID{get;set;}	
		public string Name {get;set;}
		public double PriceBalance {get;set;}
		public double PricePermanent {get;set;}
		public double PriceEstimation {get;set;}
		public bool Exclude {get;set;}
		public bool Mortagee {get;set;}
		public double Quantity {get;set;}
		public string Gname { get; set; }

	}
}
