using System;

namespace GALRIRIX.Common
{
    internal static class SystemUtils
    {
        /// <summary>
        /// Номер версии Windows в той же нумерации, что GALRIRIX.License.WinVersion (GALRIRIX.BLL): 95=0, 98=1,
        /// 98SE=2, Me=3, NT 3.51=4, NT 4.0=5, 2000=6, XP=7, 2003=8, Vista=9, 7=10; иначе 0.
        /// .NET 4.8 не работает на Windows 9x, поэтому их ветки здесь не нужны.
        /// </summary>
        public static int GetWindowsVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT) return 0;
            Version v = os.Version;
            switch (v.Major)
            {
                case 3: return 4;
                case 4: return 5;
                case 5: return v.Minor <= 2 ? 6 + v.Minor : 0;
                case 6: return v.Minor <= 1 ? 9 + v.Minor : 0;
                default: throw new Exception("Failed to determine Windows version");
            }
        }
    }
}
