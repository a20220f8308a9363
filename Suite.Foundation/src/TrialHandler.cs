/*
 * Records and checks a 14-day trial in the license file: RegisterTrial stores the start time in
 * packed DB-time form together with this machine's hardware id. GetTrialDaysLeft counts whole days
 * elapsed since that start. IsTrialStillValid further requires the stored hardware id to match the
 * current one. IsTrialRegistered, RegisterTrial and GetTrialDaysLeft catch and absorb read or
 * write failures.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Reflection;
using log4net;
using Suite.Foundation.Converters;

namespace Suite.Foundation
{
    public static class TrialHandler
    {
        /// <summary>
        /// Read once when the class is first used, then reused for registration and for the
        /// comparison in IsTrialStillValid.
        /// </summary>
        private static readonly string CurrentHardwareId = HardwareHelpers.GetHardwareId();
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const int TRIAL_DAYS = 14;
        private const string TRIAL_START_DATE_NAME = "TimeIdentifier";

        public static bool IsTrialRegistered()
        {
            var isValid = true;

            try
            {
                var timeStamp = LicenseFileHandler.GetValue(TRIAL_START_DATE_NAME);
                // Any exception while reading, or an absent or empty key, counts as not
                // registered.
                if (string.IsNullOrEmpty(timeStamp))
                {
                    isValid = false;
                }

            }
            catch (Exception)
            {
                isValid = false;
            }

            return isValid;
        }

        public static void RegisterTrial()
        {
            try
            {
                // Local time is stored, and GetTrialDaysLeft measures against DateTime.Now, so
                // both sides use the same clock.
                var dbTime = UnixTimeConverter.ToDBTime(DateTime.Now);
                LicenseFileHandler.SetValue(TRIAL_START_DATE_NAME, dbTime.ToString(CultureInfo.InvariantCulture));
                LicenseFileHandler.SetValue("HardwareId", CurrentHardwareId);
            }
            catch (Exception e)
            {
                Log.Error("Unable to register trial", e);
            }
        }

        public static int GetTrialDaysLeft()
        {
            var daysLeft = 0;
            try
            {
                var timeStamp = LicenseFileHandler.GetValue(TRIAL_START_DATE_NAME);
                // Zero is returned for no stamp, a non-numeric stamp or a non-positive value,
                // which IsTrialStillValid treats as expired.
                if (timeStamp != null)
                {
                    var dbTime = Convert.ToInt64(timeStamp);
                    if (dbTime > 0)
                    {
                        var dateTime = UnixTimeConverter.FromDBTime(dbTime);
                        // Elapsed days are truncated: a start 3.9 days ago gives 14 - 3 = 11.
                        daysLeft = TRIAL_DAYS - (int)(DateTime.Now - dateTime).TotalDays;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Could not extract Trial datetime from the registry", e);
            }

            return daysLeft;
        }

        /// <summary>
        /// Method for checking if a computer has an valid evaluation period
        /// </summary>
        /// <returns>bool value. Indicating if the Software is in evaluation, and evaluation period has not expired</returns>
        public static bool IsTrialStillValid()
        {
            var isValid = true;

            //Check time difference between now and trial start date
            if (GetTrialDaysLeft() <= 0)
            {
                isValid = false;
            }


            //Check if we are running on the computer it was registered on
            if (CurrentHardwareId == null)
            {
                Log.Fatal("Unable to get hardware Id! (checkserialnumber)");
            }
            var guid = LicenseFileHandler.GetValue("HardwareId");
            if (CurrentHardwareId != guid)
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
