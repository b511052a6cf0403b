/*
 * A plain data record for one item: a group ID, a name, a quantity, three separate prices and two
 * flags. Nothing is initialized, so the strings start null, the numbers at zero and GroupID at
 * Guid.Empty.
 */
using System;
namespace GALRIRIX.ReportGeneration.Domain {
    public class AmaItems {
        public Guid GroupID { get; set; }
        public string Name { get; set; }
        public double PriceBalance { get; set; }
        public double PricePermanent { get; set; }
        public double PriceEstimation { get; set; }
        public bool Exclude { get; set; }
        public bool Mortagee { get; set; }
        public double Quantity { get; set; }
        public string Gname { get; set; }

        public AmaItems()
        {
        }
    }
}
