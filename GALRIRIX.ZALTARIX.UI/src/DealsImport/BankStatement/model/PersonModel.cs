/*
 * Holds the payer or recipient of a statement operation as strings. Of these, PrepaerModels uses
 * only PersonName and INN.
 */
namespace GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model
{
    /// <summary>
    /// Плательщик или получатель из банковской выписки
    /// </summary>
    internal class PersonModel
    {
        public string PersonName { get; set; }

        public string INN { get; set; }

        public string Account { get; set; }

        public string PaymentAccount { get; set; }

        public string Bank { get; set; }

        public string BIK { get; set; }

        public string CorrAccount { get; set; }
    }
}
