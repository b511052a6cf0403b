/*
 * Names the two kinds of account login: phone and email.
 */
namespace GALRIRIX.FA.License.LicenseOnline.UI.Registration
{
    public enum AccountType
    {
        phone, email
    }
}
