/*
 * Two start-up modes: the main program or the license manager.
 */
namespace GALRIRIX.FA.License
{
    enum StartUpMode
    {
        Main,
        LicenseManager
    }
}
