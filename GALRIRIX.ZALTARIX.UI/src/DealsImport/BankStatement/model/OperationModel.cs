/*
 * Holds one parsed bank statement operation as strings. PrepaerModels reads OperationType to
 * choose either Payer with ReceiptDate or Recipient with WriteOffDate as the counterparty and
 * date.
 */
namespace GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model
{
    /// <summary>
    /// Операция из банковской выписки
    /// </summary>
    internal class OperationModel
    {
        public string OperationType { get; set; }

        public string DocumentSection { get; set; }

        public string Number { get; set; }

        /// <summary>
        /// Kept as text and converted with the invariant culture when net sums are computed.
        /// </summary>
        public string Sum { get; set; }

        public PersonModel Payer { get; set; }

        public string WriteOffDate { get; set; }

        public string ReceiptDate { get; set; }

        public PersonModel Recipient { get; set; }

        public string PaymentPurpose { get; set; }
    }
}
