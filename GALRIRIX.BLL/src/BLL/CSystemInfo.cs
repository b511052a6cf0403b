/*
 * Represents a database version as a major and a minor number, prints it as "major.minor" and
 * compares versions by value. Equality checks both parts. The ordering operators compare the major
 * number first and look at the minor number only when the majors match.
 */
using System;
using NHibernate;
using NHibernate.Criterion;
using Iesi.Collections.Generic;
using log4net;

namespace GALRIRIX.BLL
{
    public class CSystemInfo : BaseObject
    {
        static ILog _log = LogManager.GetLogger( typeof( CSystemInfo ) );
        
        public CSystemInfo()
        {
        }

        public CSystemInfo( int DbVersionMajor, int DbVersionMinor )
        {
            this.DbVersionMajor = DbVersionMajor;
            this.DbVersionMinor = DbVersionMinor;
        }

        public override string ToString()
        {
            return String.Format( "{0}.{1}", DbVersionMajor, DbVersionMinor );
        }

        /// <summary>
        /// The casts to object avoid calling this operator again. Two nulls are equal, and a null
        /// against a non-null ends in Equals, which returns false.
        /// </summary>
        public static bool operator ==( CSystemInfo info1, CSystemInfo info2 )
        {
            if( (object)info1 != null )
                return info1.Equals( info2 );

            if( (object)info2 != null )
                return info2.Equals( info1 );

            return true;
        }

        public static bool operator !=( CSystemInfo info1, CSystemInfo info2 )
        {
            return !(info1 == info2);
        }

        public static bool operator <( CSystemInfo info1, CSystemInfo info2 )
        {
            // A null on either side gives false rather than throwing, so null is neither smaller
            // nor larger.
            if( (object)info1 == null || (object)info2 == null )
                return false;

            // Example: 2.9 < 3.0 is true because the majors differ, and 3.1 < 3.4 is true because
            // equal majors pass to the minors.
            return info1.DbVersionMajor < info2.DbVersionMajor || info1.DbVersionMajor == info2.DbVersionMajor && info1.DbVersionMinor < info2.DbVersionMinor;
        }

        public static bool operator >( CSystemInfo info1, CSystemInfo info2 )
        {
            if( (object)info1 == null || (object)info2 == null )
                return false;

            return info1.DbVersionMajor > info2.DbVersionMajor || info1.DbVersionMajor == info2.DbVersionMajor && info1.DbVersionMinor > info2.DbVersionMinor;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals( object obj )
        {
            // A null or a different type returns false.
            if( !(obj is CSystemInfo) )
                return false;

            return DbVersionMajor == ((CSystemInfo)obj).DbVersionMajor && DbVersionMinor == ((CSystemInfo)obj).DbVersionMinor;
        }

        public virtual int DbVersionMajor { get; set; }
        public virtual int DbVersionMinor { get; set; }
    }
}
