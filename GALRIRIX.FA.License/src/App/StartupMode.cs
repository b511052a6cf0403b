/*
 * Lists two startup modes: the main application and the license manager.
 */
using Microsoft.Win32;

namespace App {
    enum StartupMode {
        Main, LicenseManager
    }
}
