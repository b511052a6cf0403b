/*
 * Holds one registered name for display: the three name parts, the composed registrar name and
 * whether its key was accepted. ToString adds a registered or awaiting-key suffix to the registrar
 * name.
 */
using System;

namespace GALRIRIX.License
{
    class LicenceInfo
    {
        public string LastName;
        public string MiddleName;
        public string FirstName;

        public String RegistrarName;

        public bool Valid = false;

        internal static DateTime Forever = DateTime.Parse("2100-01-01");

        public LicenceInfo(String ALastName, String AMiddleName, String AFirstName, String ARegistrarName, bool AValid)
        {
            LastName = ALastName;
            MiddleName = AMiddleName;
            FirstName = AFirstName;
            RegistrarName = ARegistrarName;
            Valid = AValid;
        }

        public override string ToString()
        {
            if (Valid)
                return string.Format("{0} (зарегистрирован)", RegistrarName);
            else
                return string.Format("{0} (ожидание ключа регистрации)", RegistrarName);

        }
    }
}
