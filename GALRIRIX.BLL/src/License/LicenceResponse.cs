/*
 * Holds one parsed entry of a developer package; the entries form a singly linked chain through
 * NextItem.
 */
using System;

namespace GALRIRIX.License
{
    class LicenceResponse
    {
        public int RequestVersion; // версия формата запроса
        public int ResponseVersion; // версия формата ответа
        public String RegistrarName; // подтверждаемый регистрационный номер
        public DateTime KeyDate;
        public DateTime SupDate; // дата поддержки
        public String DevPkg;

        public LicenceResponse NextItem = null;


        /// <summary>
        /// Counts this item and every item after it, so the result is never below 1: a head
        /// followed by two items gives 3.
        /// </summary>
        public int ResponseCount
        {
            get
            {
                int result = 1;
                LicenceResponse item = this;
                while (item.NextItem != null)
                {
                    item = item.NextItem;
                    result ++;
                }
                return result;
            }
        }

        public string ContractNumber;
    }
}
