/*
 * Returns the OS description and its major and minor version numbers as text, all from
 * Environment.OSVersion. Any error yields an object with the remaining fields unset.
 */
using GALRIRIX.FA.License.ServerLicense.DiagnosticModel;
using System;
using System.Management;

namespace GALRIRIX.FA.License.ServerLicense.Diagnostic
{
    public class OS
    {
        public static DiagnosticModel.OS GetInfo()
        {
            DiagnosticModel.OS result = new DiagnosticModel.OS();
            try
            {
                result.name = Environment.OSVersion.ToString();
                result.minor_version = Environment.OSVersion.Version.Minor.ToString();
                result.major_version = Environment.OSVersion.Version.Major.ToString();
            }
            catch (Exception) { }

            return result;
        }
    }
}
