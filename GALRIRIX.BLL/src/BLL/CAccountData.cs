/*
 * Holds one account record as a type string plus login and password, with a constant naming one
 * type value.
 */
using Iesi.Collections.Generic;

namespace GALRIRIX.BLL
{
    public class CAccountData : BaseObject
    {
        public const string ACCOUNT_TYPE_DATAMART = "Datamart";

        public virtual string AccountType { get; set; }
        public virtual string AccountLogin { get; set; }
        public virtual string AccountPassword { get; set; }
    }
}
