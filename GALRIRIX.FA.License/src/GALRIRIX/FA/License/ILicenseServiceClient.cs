/*
 * Declares an interface exposing an unpacked license and an enum of server operations, from
 * access-link checks to saving debtors.
 */
using GALRIRIX.FA.License.ServerLicense.Models;
using App;
using System.Collections.Concurrent;

namespace GALRIRIX.FA.License {
    public interface ILicenseOnline
    {
        license_unpacked UnpackedLicense{ get; }
    }
}

namespace App {
    /// <summary>
    /// Members take values in declaration order from zero, so inserting one renumbers later
    /// members.
    /// </summary>
    enum ServerOperation {
        verifyingAccessLink,
        findContractByMachineInfo,
        getLicense,
        sendConfirmCode,
        sendConfirmCodeSms,
        verifyConfirmCode,
        verifyConfirmCodeSms,
        saveDatabaseId,
        getFaVersions,
        sendBlockingCode,
        verifyBlockingCode,
        transferWorkplace,
        getCurrentDate,
        saveDebtors,
    }
}
