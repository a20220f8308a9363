using System;
using System.ComponentModel;
using System.Windows;
using Suite.Utilities.Progressdialog;

namespace Suite.Utilities.BusyDialog
{
    /// <summary>
    ///     A progress dialog without a progress: it runs the action while showing that the program is busy.
    /// </summary>
    public static class BusyDialog
    {
        public static void Execute(Window owner, string text, Action<BackgroundWorker> action)
        {
            ProgressDialog.Execute(owner, text, action, new ProgressDialogSettings(false, false, true));
        }
    }
}
