/*
 * Answers licence questions for the rest of the program and edits the stored licence data: the
 * trial or registered state, support dates, module access, the list of registered names and the
 * usage-date flag. Most methods open their own PrivateDataStorage, read or change it, and call
 * ClearStorage in a finally block, so no storage object is kept between calls. Checks of the
 * developer package, managers and modules go to one shared DeveloperSink. An exception from the
 * sink is turned into false or an entry marked invalid.
 */
using System;
using System.Collections;

namespace GALRIRIX.License
{
    class LicenceContext
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(LicenceContext));

        internal static String _ProductCode = "";
        /// <summary>
        /// One sink shared by every static method; it parses, validates and builds packages from
        /// the stored data this class passes in.
        /// </summary>
        private static DeveloperSink _developerSink = new DeveloperSink();
        internal static String _appDataDir = "";

        public static string ProductCode
        {
            get { return _ProductCode; }
            set { _ProductCode = value; }
        }

        public static string AppDataDir
        {
            get { return _appDataDir; }
            set { _appDataDir = value; }
        }

        /// <summary>
        /// Returns the unregistered message when the package check fails. For a trial, the clock
        /// check comes first, then expiry, then the key date; a registered copy reports either that
        /// support has ended or the support date. IsShowDateInfo runs before the storage here is
        /// opened and can write a new usage date. Dates use ToShortDateString, so their form
        /// follows the current culture.
        /// </summary>
        public static string GetStatus()
        {
            String Result = "Требуется регистрация!";

            bool valid = HasValidLicence();
            if (!valid)
            {
                return Result;
            }

            bool isShowDateInfo = IsShowDateInfo();
            var storage = new PrivateDataStorage();
            try
            {
                if (storage.IsTrial)
                {
                    if (isShowDateInfo)
                        Result = "Время запуска программы не совпадает с требуемой!";
                    else if (storage.IsExpired)
                        Result = "Срок ознакомительного использования программы истек!";
                    else
                        Result = "Ознакомительное использование до " + storage.KeyDate.ToShortDateString() + ".";
                }
                else
                    if (storage.IsExpiredSupport)
                        Result = "Зарегистрировано, поддержка закончена.";
                    else
                        Result = "Зарегистрировано, поддержка до " + storage.SupDate.ToShortDateString() + ".";

                // Appended in every branch past the licence check, including the expired and
                // clock-mismatch ones.
                Result = Result + " Ваш регистрационный номер " + storage.ContractNumber + ".";
            }
            finally
            {
                storage.ClearStorage();
            }
            return Result;
        }

        public static MachineInfo GetMachineInfo(int MachineInfoLevel)
        {
            return new MachineInfo(MachineInfoLevel);
        }

        /// <summary>
        /// The developer package is checked together with the stored machine info level; any
        /// exception, whatever its cause, gives false instead of reaching the caller.
        /// </summary>
        public static bool HasValidLicence()
        {
            var storage = new PrivateDataStorage();

            try
            {
                _developerSink.ValidateDeveloperPackage(storage.DeveloperPackage, storage.MachineInfoLevel);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static bool IsShowDetails()
        {
            var storage = new PrivateDataStorage();
            try
            {
                return storage.IsExpired;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static bool IsShowDetailsSup()
        {
            var storage = new PrivateDataStorage();
            try
            {
                return storage.IsExpiredSupport;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// True only for a trial copy whose clock check fails, that is, when the current time is
        /// earlier than the stored usage date; a registered copy never gets the date warning.
        /// </summary>
        public static bool IsShowDateInfo()
        {
            var storage = new PrivateDataStorage();
            try
            {
                return (storage.IsTrial && !CheckDateOfLicense());
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// Creates the usage flag if it is missing, then compares the current time with it, and
        /// moves the flag forward only when now is equal or later. Example: with the flag at 10:00,
        /// a call at 09:00 gives false and the flag stays at 10:00, while a call at 11:00 gives
        /// true and the flag becomes 11:00. Each call can write storage.
        /// </summary>
        public static bool CheckDateOfLicense()
        {
            CreateUsageDate();
            bool Result = DateTime.Compare(DateTime.Now, UsageDate()) >= 0;
            if (Result)
                UpdateUsageDate();

            return Result;
        }

        /// <summary>
        /// A trial is measured against its key date and a registered copy against its support date.
        /// A release equal to or earlier than that date gives true; a release one day later gives
        /// false.
        /// </summary>
        public static bool CheckSupport(DateTime date_release)
        {
            var storage = new PrivateDataStorage();
            try
            {
                DateTime dt = Convert.ToDateTime(storage.IsTrial ? storage.KeyDate : storage.SupDate);
                return (DateTime.Compare(date_release, dt) <= 0);
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// Lists every stored manager. One that fails validation against the stored developer
        /// package is still listed, with Valid false, so pending requests appear next to confirmed
        /// ones.
        /// </summary>
        public static ArrayList GetLicenceList()
        {
            ArrayList ret = new ArrayList();

            var storage = new PrivateDataStorage();

            try
            {
                foreach (ManagerProperties manager in storage.Managers)
                {
                    bool valid = false;
                    try
                    {
                        _developerSink.ValidateManager(storage.DeveloperPackage, manager);
                        valid = true;
                    }
                    catch (Exception ex)
                    {
                    }
                    ret.Add(new LicenceInfo(manager.LastName, manager.MiddleName, manager.FirstName, manager.RegistrarName, valid));
                }
                return ret;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static bool ModProbe(String modcode)
        {
            var storage = new PrivateDataStorage();
            try
            {
                _developerSink.ValidateModule(storage.DeveloperPackage, modcode);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// Rebuilds the manager entries with ForViewing set, so the names are trimmed but nothing
        /// is checked for duplicates or written back.
        /// </summary>
        public static String GetCustomerRequest(Configuration.ProductConfiguration config)
        {
            ArrayList managers = new ArrayList();
            foreach (LicenceInfo licence in LicenceContext.GetLicenceList())
                managers.Add(CreateManagerInfo(licence.LastName, licence.MiddleName, licence.FirstName, true));
            return _developerSink.CreateCustomerPackage(managers, config);
        }

        /// <summary>
        /// The names are used as given and are not trimmed as in CreateManagerInfo, so surrounding
        /// spaces prevent a match.
        /// </summary>
        public static bool IsExistManagerInfo(String LastName, String MiddleName, String FirstName)
        {
            ManagerProperties manager = new ManagerProperties();
            manager.LastName = LastName;
            manager.FirstName = FirstName;
            manager.MiddleName = MiddleName;

            var storage = new PrivateDataStorage();

            return storage.Managers.Contains(manager.RegistrarName);
        }

        /// <summary>
        /// Trims the names and, unless ForViewing is set, stores and persists the manager. A
        /// registrar name that already exists, compared after trimming, throws before anything is
        /// added.
        /// </summary>
        public static ManagerProperties CreateManagerInfo(String LastName, String MiddleName, String FirstName, bool ForViewing = false)
        {
            ManagerProperties ret = new ManagerProperties();
            ret.LastName = LastName.Trim();
            ret.FirstName = FirstName.Trim();
            ret.MiddleName = MiddleName.Trim();
            if (ForViewing)
                return ret;

            var storage = new PrivateDataStorage();
            try
            {
                if (storage.Managers.Contains(ret.RegistrarName))
                    throw new Exception("Запрос на имя " + ret.RegistrarName + " уже существует");

                storage.Managers.Add(ret);
                storage.WriteStorage();
                return ret;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static void DeleteManagerInfo(string Name)
        {
            var storage = new PrivateDataStorage();
            try
            {
                ManagerSet delManagers = storage.Managers;
                // Looked up through the same indexer that other methods call with a registrar
                // name.
                delManagers.Remove(delManagers[Name]);
                delManagers = null;

                storage.WriteStorage();
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// Returns null when no manager with that registrar name is stored; a manager that is found
        /// is reported as Valid without any package check.
        /// </summary>
        public static LicenceInfo ValidateManagerInfo(String LastName, String MiddleName, String FirstName)
        {
            var storage = new PrivateDataStorage();
            try
            {
                ManagerProperties manager = new ManagerProperties();

                manager.LastName = LastName;
                manager.FirstName = FirstName;
                manager.MiddleName = MiddleName;

                manager = storage.Managers[manager.RegistrarName];
                if (manager == null)
                    return null;

                return new LicenceInfo(manager.LastName, manager.MiddleName, manager.FirstName, manager.RegistrarName, true);
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// Stores the contract number, dates and package of the first parsed response, with the
        /// machine info level fixed at 2. Each response whose registrar name matches a stored
        /// manager is validated against that response's own package. A failed validation throws
        /// before WriteStorage, so nothing from this call is persisted.
        /// </summary>
        public static LicenceInfo[] ApplyDeveloperPackage(String DevPkg)
        {
            var storage = new PrivateDataStorage();
            try
            {
                LicenceResponse response = _developerSink.ParseDeveloperPackage(DevPkg);
                LicenceResponse currentResponse = response;
                // Sized to the whole chain. Responses with no local manager are skipped, so the
                // trailing slots stay null. Example: three responses with two matches fill slots 0
                // and 1 and leave slot 2 null.
                LicenceInfo[] ret = new LicenceInfo[response.ResponseCount - 1 + 1];
                int MachineInfoLevel = 2;

                storage.ContractNumber = response.ContractNumber;
                storage.KeyDate = response.KeyDate;
                storage.SupDate = response.SupDate;
                storage.DeveloperPackage = response.DevPkg;
                storage.MachineInfoLevel = MachineInfoLevel;

                int i = 0;
                while (currentResponse !=null)
                {
                    ManagerProperties manager = storage.Managers[currentResponse.RegistrarName];
                    if (manager != null)
                    {
                        _developerSink.ValidateManager(currentResponse.DevPkg, manager);
                        ret[i] = new LicenceInfo(manager.LastName, manager.MiddleName, manager.FirstName, manager.RegistrarName, true);
                        i += 1;
                    }
                    currentResponse = currentResponse.NextItem;
                }

                storage.WriteStorage();
                return ret;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static void CancelDeveloperPackage(String RegistrarName)
        {
            var storage = new PrivateDataStorage();
            try
            {
                ManagerProperties manager = storage.Managers[RegistrarName];
                // Storage is written only when the manager exists; nothing in it is changed here.
                if (manager != null)
                    storage.WriteStorage();
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static DateTime UsageDate()
        {
            var storage = new PrivateDataStorage();
            try
            {
                if (!storage.Flags.Contains("__UD__"))
                    return DateTime.Now;

                return storage.Flags["__UD__"].AsDateTime;
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        public static void UpdateUsageDate()
        {
            var storage = new PrivateDataStorage();
            try
            {
                if (!storage.Flags.Contains("__UD__"))
                    storage.Flags.Add(new FlagItem("__UD__", DateTime.Now));
                else
                    storage.Flags["__UD__"].AsDateTime = DateTime.Now;

                storage.WriteStorage();
            }
            finally
            {
                storage.ClearStorage();
            }
        }

        /// <summary>
        /// Adds the flag only when it is absent and leaves an existing value as it is, but writes
        /// storage in either case.
        /// </summary>
        public static void CreateUsageDate()
        {
            var storage = new PrivateDataStorage();
            try
            {
                if (!storage.Flags.Contains("__UD__"))
                    storage.Flags.Add(new FlagItem("__UD__", DateTime.Now));
                storage.WriteStorage();
            }
            finally
            {
                storage.ClearStorage();
            }
        }
    }
}
