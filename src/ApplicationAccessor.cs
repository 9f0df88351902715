using System;
using System.Linq;
using Sage.GoldInterop;

namespace Sage.MINOVIO.ApplicationAccessor
{
    /// <summary>
    /// Answers questions about the host's installed applications.
    /// </summary>
    public static class ApplicationAccessor
    {
        /// <summary>
        /// True when the host lists the application as installed. The abbreviation is compared
        /// without regard to case.
        /// </summary>
        public static bool IsApplicationInstalled(string applicationAbbr)
        {
            tsxInstalledApps installedApps = new tsxInstalledApps();
            return installedApps.GetApplicationInfo().Any(
                a => a.Abbreviation.Equals(applicationAbbr, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
