using System;
using System.Reflection;
using log4net;

namespace Suite.Foundation
{
    /// <summary>
    ///     The licence state of the suite, read from the licence file (SuiteInfo.sinfo).
    ///     A product counts as licensed with an accepted serial key or a valid trial.
    /// </summary>
    public static class License
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string LICENSE_KEY_NAME = "LicenseKey";
        private const string NO_LICENSE = "User has no license";

        public static bool IsSerialKeyEntered => !string.IsNullOrEmpty(GetLicenseSerial());

        private static bool IsSerialKeyValid => IsSerialKeyEntered && CheckLicenseKey(GetLicenseSerial());

        public static bool IsLicenseInternal => IsSerialKeyValid;

        public static bool IsProductLicenced => IsSerialKeyValid || TrialHandler.IsTrialRegistered() && TrialHandler.IsTrialStillValid();

        public static bool CheckForLicensedProductProfile => IsProductLicenced;

        public static bool CheckForLicensedProductRate => IsProductLicenced;

        public static bool CheckForLicensedProductField => IsProductLicenced;

        /// <summary>
        ///     The key scheme is not part of this code base, so no key is accepted.
        /// </summary>
        public static bool CheckLicenseKey(string key)
        {
            return false;
        }

        public static void AddLicenseValue(string key)
        {
            LicenseFileHandler.SetValue(LICENSE_KEY_NAME, key);
        }

        public static void RemoveLicenseValue()
        {
            LicenseFileHandler.RemoveValue(LICENSE_KEY_NAME);
        }

        public static string GetLicenseSerial()
        {
            try
            {
                return LicenseFileHandler.GetValue(LICENSE_KEY_NAME) ?? "";
            }
            catch (Exception e)
            {
                Log.Warn("Unable to read the license file", e);
                return "";
            }
        }

        public static string GetDecryptedLicense()
        {
            var serial = GetLicenseSerial();
            return serial == "" ? NO_LICENSE : serial;
        }
    }
}
