/*
 * Answers licence queries for the application by reading and updating the manager records, flags,
 * contract number and dates held in a LicenseStorage. Every method creates its own LicenseStorage,
 * works on it and calls Reset in a finally block, so Reset runs even when parsing, validation or
 * saving throws, and no storage object is shared between calls. Developer packages are checked
 * through DeveloperSink against each manager record at that record's MachineInfoLevel.
 * ApplyDeveloperPackage is where a package, its level and its key dates are written into the
 * records. Support keys are matched against SupportKeygen output derived from each manager's
 * InitDate.
 */
namespace App
{
	using System;
    using System.Collections;
    using GALRIRIX.FA.License;
    using GALRIRIX.Common ;
	using log4net ;

	internal sealed class LicenseContext : GALRIRIX.FA.License.LicenseContextBase
	{
		private static log4net.ILog _log = log4net.LogManager.GetLogger( typeof(App.LicenseContext )) ;
		private static string _ProductCode=string.Empty;	
		public static string ProductCode 
		{
			get 
			{
				return _ProductCode;
			}
			set
			{
				_ProductCode=value;
			}
		}

		public override bool HasValidLicence()
		{
			// No manager is examined unless LicenseStatus.IsValidDateCreateFileOldRegistrtion
			// holds; otherwise the answer is false at once.
			if ( ! LicenseStatus.IsValidDateCreateFileOldRegistrtion )
			{
				return false ;
			}

			LicenseStorage c =new LicenseStorage();
			try 
			{
				// The first manager whose ValidateDeveloperPackage call returns without throwing
				// decides the result with its return value. A throwing manager is logged at debug
				// level and the next one is tried, and no managers or all throwing gives false.
				foreach(ManagerProperties m in c.Managers )
				{
					try 
					{
						return DeveloperSink.ValidateDeveloperPackage( m.DeveloperPackage,
							m, m.MachineInfoLevel     ) ;
					} 
					catch(Exception exx)
					{
						_log.DebugFormat( "{0}", exx ) ;
					}
				}
			}
			finally
			{
				c.Reset();
			}
			return false ;
		}

		public override bool HasValidLicence(string productVersion)
		{
			_log.DebugFormat( productVersion ) ;
			_log.DebugFormat("Проверка поддерживаемой версии текущего лицензионного ключа невозможна"    ) ;
			// Every product version is accepted here; the argument is only logged.
			return true ;
		}

		public override bool HasValidSupport() 
		{
			return false ;
		}

		public override string GetContractNumber()
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				return	c.ContractNumber;
			}
			finally
			{
				c.Reset();
			}
		}

		public override DateTime GetSupportDate()
		{
			System.DateTime m = DateTime.MinValue ;
			LicenseStorage c =new LicenseStorage() ;
			try 
			{
				// Each manager that reads without throwing overwrites m, so the last readable one
				// wins. DateTime.MinValue comes back only when there are no managers or every read
				// throws.
				foreach(ManagerProperties z in c.Managers )
				{
					try 
					{
						m = z.SupportKeyDate;
					}
					catch
					{
					}
				}
			}
			finally
			{
				c.Reset();
			}
			return m ;
		}

		public override int GetCurrentProductVersion()
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				return	c.Version;
			}
			finally
			{
				c.Reset();
			}
		}

		public override System.DateTime GetInitDate()
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				return	c.InitDate;
			}
			finally
			{
				c.Reset();
			}
		}

		public override ArrayList GetLicenceList()
		{
			ArrayList r = new ArrayList() ;
			LicenseStorage c =new LicenseStorage();
			try 
			{
				foreach(ManagerProperties m in c.Managers )
				{
					bool v = false ;
					try 
					{
						// Only the absence of an exception counts: the return value is ignored,
						// unlike in HasValidLicence, and a throw marks the entry invalid instead
						// of skipping it.
						DeveloperSink.ValidateDeveloperPackage( m.DeveloperPackage,
							m  , m.MachineInfoLevel ) ;
						v = true ;
					} 
					catch
					{
					}
					// One entry is added per manager, in collection order.
					r.Add( new LicenceInfo( m.KeyDate , v, m.SupportKeyDate )  ) ;
				}
				return r ;
			}
			finally
			{
				c.Reset();
			}
		}

		public override ManagerProperties CreateManagerInfo(bool ForViewing)
		{
			ManagerProperties r = new ManagerProperties();
			LicenseStorage c =new LicenseStorage();
			r.LastName = string.Empty ;
			r.FirstName = string.Empty ;
			r.MiddleName = string.Empty ;
			// The names are empty, so RegistrarName is the empty string; InitDate later feeds the
			// key generation in ApplySupportKey.
			r.InitDate = DateTime.Now ;
			try 
			{
				// When not only viewing, the record is stored and saved only if no manager with an
				// empty RegistrarName exists yet, so at most one such blank record is kept;
				// otherwise the record is returned unsaved.
				if (!ForViewing && ! c.Managers.ContainsManager(r.RegistrarName) )
				{
					c.Managers.AddManager(r);
					c.SaveToFile();
				}
				return r;
			}
			finally
			{
				c.Reset();
			}
		}

		/// <summary>
		/// Remove manager info 
		/// </summary>
		public static void RemoveManager( string  RegistrarName )
		{
			LicenseStorage o =new LicenseStorage();
			try 
			{
				// An unknown name yields null from the indexer, which the collection's OnValidate
				// rejects with an ArgumentException, so nothing is saved.
				ManagerProperties m = o.Managers[RegistrarName];
				o.Managers.RemoveManagerItem(m);
				o.SaveToFile ();
			}
			finally
			{
				o.Reset();
			}
		}


		public LicenceInfo		FindLicence( string  LastName, string  MiddleName, string  FirstName )
		{
			LicenseStorage o =new LicenseStorage();
			try 
			{
				// The temporary record only serves to build the RegistrarName from the three name
				// parts; the indexer then compares trimmed names.
				ManagerProperties m = new ManagerProperties();
				m.LastName = LastName ;
				m.FirstName = FirstName ;
				m.MiddleName = MiddleName ;
				m = o.Managers[m.RegistrarName];
				// Valid is reported as true without validating the stored package.
				if (m != null)
					return new LicenceInfo( m.KeyDate, true, m.SupportKeyDate );
				else
					return null ;
			}
			finally
			{
				o.Reset();
			}

		}


		public override LicenceInfo[] ApplyDeveloperPackage( string DevPkg)
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				LicenceResponse r = DeveloperSink.ParseDeveloperPackage( DevPkg ) ;
				LicenceResponse ri = r ;
				// The array has one slot per response in the chain, but only responses whose
				// RegistrarName matches a stored manager fill a slot, so unmatched responses leave
				// null slots at the end.
				LicenceInfo[] res = new LicenceInfo[ri.ResponseCount] ;
				int in_count = 0 ;
				// Contract number and init date are taken from the head response only.
				c.ContractNumber = r.ContractNumber ;
				c.InitDate = r.InitDate ;
				while(true)
				{
					ManagerProperties m = c.Managers[ri.RegistrarName];
					if (m!=null)
					{
						int k = 0 ;
						// RequestVersion picks the machine info level: below 5 gives 0, exactly 5
						// gives 1, and 6 or more gives 2.
						if ( ri.RequestVersion == 5) k = 1 ;
						if ( ri.RequestVersion >= 6) k = 2 ;
						// A throw here leaves the method before SaveToFile is reached, so one
						// failing response stops the whole package from being saved.
						DeveloperSink.ValidateDeveloperPackage(ri.DevPkg, m, k ) ;

						m.KeyDate = ri.KeyDate;
						m.DeveloperPackage = ri.DevPkg;
						m.MachineInfoLevel = k ;
						m.SupportKeyDate = ri.SupportKeyDate ;
						res[in_count] = new LicenceInfo( m.KeyDate, true, m.SupportKeyDate ) ;
						res[in_count].NewLogin = string.Empty ;
						in_count ++;
					}
					if (ri.NextItem != null)
						ri = ri.NextItem;
					else
						break ;
				}
				c.SaveToFile();
				return		res ;
			}
			finally
			{
				c.Reset();
			}
		}

		public void ClearDeveloperPackage(string RegistrarName)
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				ManagerProperties m = c.Managers[RegistrarName];
				// An unknown name is a no-op and nothing is saved.
				if (m != null)
				{ 
					m.DeveloperPackage = string.Empty ;
					c.SaveToFile() ;
				}
			}
			finally
			{
				c.Reset();
			}
		}

		public override DateTime UsageDate()
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				// Without a stored MS_UsageDate flag the current time is returned and nothing is
				// stored.
				if (! c.Flags.Contains("MS_UsageDate"))
				{
					return DateTime.Now ;
				}
				else
				{
					return c.Flags["MS_UsageDate"].AsDateTime ;
				}
			}
			finally
			{
				c.Reset();
			}
		}

		public override void UpdateUsageDate()
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				// The flag is created on first use and overwritten afterwards, then saved either
				// way.
				if (! c.Flags.Contains("MS_UsageDate"))
				{
					c.Flags.Add( new FlagItem("MS_UsageDate", DateTime.Now)) ;
				}
				else
				{
					c.Flags["MS_UsageDate"].AsDateTime = DateTime.Now;
				}
				c.SaveToFile();
			}
			finally
			{
				c.Reset();
			}
		}

		public override void CreateUsageDate()
		{
			LicenseStorage c =new LicenseStorage();
			try 
			{
				// Unlike UpdateUsageDate, an existing MS_UsageDate is left unchanged, though the
				// storage is still saved.
				if (! c.Flags.Contains("MS_UsageDate"))
				{
					c.Flags.Add( new FlagItem("MS_UsageDate", DateTime.Now)) ;
				}
				c.SaveToFile();
			}
			finally
			{
				c.Reset();
			}
		}

		public override bool ApplySupportKey(string key)
		{
			LicenseStorage c =new LicenseStorage() ;
			try 
			{
				foreach(ManagerProperties m in c.Managers )
				{
					// Each manager is tried against years 15 to 99 and months 1 to 12, which is
					// 1020 candidates per manager, using its InitDate in UTC. The trimmed key is
					// compared with the undashed 10-digit form.
					for (int i = 15; i <= 99; i++ ) 
						for (int ii = 1; ii <= 12; ii++ )
						{
							string k = SupportKeygen.Create(m.InitDate.ToUniversalTime(), i, ii) ;
							if (key.Trim().Equals(k))
							{
								// A match sets support to the last day of that month in year 2000
								// + i, so ii = 2 in a leap year gives day 29. The first match is
								// saved and ends the search.
								m.SupportKeyDate = new System.DateTime( i + 2000, ii,
									System.DateTime.DaysInMonth( 2000 + i , ii)) ;
								c.SaveToFile() ;
								return true ;
							}
						}
				}
			}
			finally
			{
				c.Reset();
			}
			// Reached when no candidate matched for any manager, or when there are no managers.
			return false ;
		}
	}
}
