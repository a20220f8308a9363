/*
 * UI prompts for the update plugin: a message box for errors and a file picker limited to .bin
 * firmware images.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace Suite.Device.MiniDataLogger.Plugins.SWUP
{
    class DialogService : IDialogService
    {
        public void ReportServiceError()
        {
            MessageBox.Show("Unable to communicate with remote service");
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels or closes the dialog without
        /// choosing.
        /// </summary>
        public string PromptForUpdateFilePath()
        {
            string path = null;

            var browseDlg = new OpenFileDialog();
            browseDlg.Title = "Browse";
            browseDlg.DefaultExt = ".bin";
            browseDlg.Filter = "Firmware update (*.bin)|*.bin";
            
            Nullable<bool> dialogResult = browseDlg.ShowDialog();
            if (dialogResult.Value)
            {
                path = browseDlg.FileName;
            }

            return path;
        }
    }
}
