/*
 * A dated list of accounts, each pairing an integer code with a decimal value. Date starts empty
 * and Accounts starts as an empty list.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    public class Account {
        public int Code { get; set; }

        public decimal Value { get; set; }

        public Account() {
            Code = 0;
            Value = 0;
        }
    }

    public class PrimaryBalanse {
        public string Date { get; set; }

        public List<Account> Accounts { get; set; }

        public PrimaryBalanse() {
            Date = string.Empty;
            Accounts = new List<Account>();
        }
    }
}
