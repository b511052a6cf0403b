/*
 * Turns the text of a bank statement export into a list of OperationModel objects, one per
 * document section. Parse walks the text line by line with a flag that a 'СекцияДокумент=' line
 * sets and 'КонецДокумента' clears. Inside a section, each recognised 'Key=' line fills one field
 * of the operation being built. The end line adds that operation to the list and starts a fresh
 * one. Lines outside a section, other than a section start, are skipped, and a section without an
 * end line is never added.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model
{
    /// <summary>
    /// Парсинг и анализ комесантских выписок
    /// </summary>
    internal class CParsingBankStatement
    {
        #region Private

        /// <summary>
        /// Trimmed once in the constructor, so the argument must not be null.
        /// </summary>
        string _statementData;
        private readonly ILog _log = LogManager.GetLogger(typeof(CParsingBankStatement));
        List<OperationModel> _operationList = new List<OperationModel>();
        /// <summary>
        /// Each key includes its '=', so a longer key such as 'ПлательщикИНН=' is not matched by
        /// the check for 'Плательщик='; only the end marker has no value and no '='.
        /// </summary>
        readonly string _newSectionField = "СекцияДокумент=";
        private readonly string _numberField = "Номер=";
        readonly string _sumField = "Сумма=";
        readonly string _payerField = "Плательщик=";
        readonly string _recipientField = "Получатель=";
        readonly string _payerInnField = "ПлательщикИНН=";
        readonly string _recipientInnField = "ПолучательИНН=";
        readonly string _dateInField = "ДатаПоступило=";
        readonly string _dateOffField = "ДатаСписано=";
        /// <summary>
        /// Назначение платежа
        /// </summary>
        readonly string _purposeField = "НазначениеПлатежа=";
        readonly string _sectionEndField = "КонецДокумента";

        #endregion

        public CParsingBankStatement(string statementData)
        {
            _statementData = statementData.Trim();
        }

        /// <summary>
        /// Анализ файла выписки по операциям для интегрального анализа
        /// </summary>
        /// <returns>Коллекция операций</returns>
        public List<OperationModel> Parse()
        {
            // Empty text after the constructor's trim returns null, not an empty list, so callers
            // must check for null.
            if (string.IsNullOrEmpty(_statementData))
            {
                _log.Info("Файл банковской выписки пустой");
                return null;
            }
            try
            {
                // Payer and Recipient are created up front so the payer and recipient lines can
                // set their fields directly.
                OperationModel operation = new OperationModel()
                {
                    Payer = new PersonModel(),
                    Recipient = new PersonModel()
                };

                // '\r\n' is listed first so a Windows line break counts as one separator, while
                // '\r' and '\n' alone still split old Mac and Unix files.
                string[] lines = _statementData.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                bool sectionDocument = false;
                foreach (var line in lines)
                {
                    // Inside a section the checks run in a fixed order and only the first matching
                    // key is used for a line; Contains means a key anywhere in the line matches,
                    // not just at its start.
                    if (sectionDocument)
                    {
                        if (line.Contains(_numberField))
                        {
                            // Replace removes every occurrence of the key and the rest is trimmed,
                            // e.g. 'Номер=15' gives '15'.
                            operation.Number = line.Replace(_numberField, "").Trim();
                        }
                        else
                        if (line.Contains(_sumField))
                        {
                            // The sum is kept as the text written in the file, with no number
                            // parsing.
                            operation.Sum = line.Replace(_sumField, "").Trim();
                        }
                        else
                        if (line.Contains(_purposeField))
                        {
                            operation.PaymentPurpose = line.Replace(_purposeField, "").Trim();
                        }
                        else
                        if (line.Contains(_payerField))
                        {
                            operation.Payer.PersonName = line.Replace(_payerField, "").Trim();
                        }
                        else
                        if (line.Contains(_payerInnField))
                        {
                            operation.Payer.INN = line.Replace(_payerInnField, "").Trim();
                        }
                        else
                        if (line.Contains(_recipientField))
                        {
                            operation.Recipient.PersonName = line.Replace(_recipientField, "").Trim();
                        }
                        else
                        if (line.Contains(_recipientInnField))
                        {
                            operation.Recipient.INN = line.Replace(_recipientInnField, "").Trim();
                        }
                        else
                        if (line.Contains(_dateInField))
                        {
                            // The last non-empty date line in a section decides the type: an empty
                            // 'ДатаПоступило=' followed by a filled 'ДатаСписано=' gives 'Расход',
                            // and with both filled the later line wins.
                            operation.ReceiptDate = line.Replace(_dateInField, "").Trim();
                            if (!string.IsNullOrEmpty(operation.ReceiptDate))
                            {
                                operation.OperationType = "Доход";
                            }
                        }
                        else
                        if (line.Contains(_dateOffField))
                        {
                            operation.WriteOffDate = line.Replace(_dateOffField, "").Trim();
                            if (!string.IsNullOrEmpty(operation.WriteOffDate))
                            {
                                operation.OperationType = "Расход";
                            }
                            
                        }
                        else
                        if (line.Contains(_sectionEndField))
                        {
                            // Clearing the flag makes lines between sections be ignored; a new
                            // object is needed because the finished one is now held by the list.
                            sectionDocument = false;
                            _operationList.Add(operation);
                            operation = new OperationModel()
                            {
                                Payer = new PersonModel(),
                                Recipient = new PersonModel()
                            };
                        }
                    }
                    else
                    if (line.Contains(_newSectionField))
                    {
                        // The section kind is stored on the operation that the following lines
                        // will fill.
                        operation.DocumentSection = line.Replace(_newSectionField, "").Trim();
                        sectionDocument = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as one exception with the original kept as its inner
                // exception.
                throw new Exception ("Ошибка при распознавании банковской выписки", ex);
            }
            return _operationList;
        }
    }
}
