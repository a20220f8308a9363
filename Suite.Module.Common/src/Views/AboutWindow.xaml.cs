/*
 * Fills the About dialog's labels when it is constructed: the application version, then the common
 * database version and the hardware ID. Database failures are logged as warnings and shown as text
 * rather than thrown.
 */
using System;
using System.Reflection;
using System.Windows;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.ServiceAgent;
using log4net;

namespace Suite.Module.Common.Views
{
    public partial class AboutWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public AboutWindow()
        {
            InitializeComponent();
            version.Content = HardwareHelpers.GetVersionNumber(true);
            try
            {
                var databaseUpdater = new DatabaseUpdater(SuiteConnection.CommonDbPath);
                var currentDbVersion = databaseUpdater.GetCurrentDbVersion();
                // A version of 0 counts as a failed read, so the full version string is only
                // requested for a nonzero version.
                dbVersion.Content = currentDbVersion == 0 ? "Failed to check" : databaseUpdater.GetFullDbVersion();
                HardwareId.Content = HardwareHelpers.GetHardwareId();
            }
            catch (Exception ex)
            {
                Log.Warn("Problems with database",ex);
                dbVersion.Content = "Problems with database. Contact cyveto.";
            }
        }
    }
}
