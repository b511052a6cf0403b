/*
 * Parses a comma-separated Accounts string into integer account codes for a named balance option
 * tied to a party, alongside a full-balance flag. AccountsCodes builds a lazy iterator over those
 * codes on first access and keeps it for later calls.
 */
using System;

namespace GALRIRIX.BLL
{
    using System.Text.RegularExpressions;
    using System.Collections;
    using System.Collections.Generic;

    using NHibernate;
    using NHibernate.Criterion;

    using Iesi.Collections.Generic;

    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;



    public class CBalanceOption : BaseObject
    {
        // Methods

        private IEnumerable<int> GetCodes( string codesStr )
        {
            Regex regex = new Regex( "\\d{4}" );
            // "1234,5678" yields 1234 then 5678, in list order.
            string[] strArray = this.Accounts.Split( new char[] { ',' } );
            int index = 0;
            while( true )
            {
                if( index >= strArray.Length )
                {
                    yield break;
                }
                string input = strArray[index];
                // Takes the first run of four digits in each item, so " 1234" gives 1234 and
                // "A12345" gives 1234.
                Match match = regex.Match( input );
                // Items without four consecutive digits yield nothing, so "AB,1234" gives only
                // 1234.
                if( match.Success )
                {
                    // The match holds exactly four digits, so it always fits in an int without
                    // overflow.
                    int account = Convert.ToInt32( match.Value );

                    yield return account;
                }
                index++;
            }
        }

        // Properties
        public virtual IEnumerable<int> AccountsCodes
        {
            get
            {
                // The iterator reads Accounts only when enumerated, so later changes to Accounts
                // show up in later enumerations. A null Accounts throws a NullReferenceException
                // when the codes are enumerated, not when this getter runs.
                if( this._AccountsCodes == null )
                {
                    // Caches the lazy sequence, not its values, so the split runs again on each
                    // enumeration.
                    this._AccountsCodes = this.GetCodes( this.Accounts );
                }
                return this._AccountsCodes;
            }
        }

        public virtual string Accounts
        {
            get;
            set;
        }

        public virtual bool IsFullBalance
        {
            get;
            set;
        }

        public virtual string Name
        {
            get;
            set;
        }

        public virtual CParty Party
        {
            get;
            set;
        }

        // Fields
        private IEnumerable<int> _AccountsCodes;
    }

}
