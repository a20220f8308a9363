/*
 * Backs a post-update dialog: it exposes a version message and three commands that open a web
 * page, clear a registry flag or just close. Each closing path ends in OkClick, which raises
 * CloseWindow, so the view must subscribe for the dialog to close.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows.Input;
using Suite.Foundation;
using Telerik.Windows.Controls;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Microsoft.Win32;

namespace Suite.Application.ViewModels
{
    public class PristineSuiteDialogViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        public ICommand ReadMoreCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand NewerShowAgainCommand { get; set; }

        public event EventHandler CloseWindow;

        /// <summary>
        /// Static and rebuilt on every read by appending HardwareHelpers.GetVersionNumber(false) to
        /// a fixed prefix.
        /// </summary>
        public static string Version
        {
            get
            {
                return "syteLor Solutions was recently updated to version: " +
                       HardwareHelpers.GetVersionNumber(false);
            }
        }

        public PristineSuiteDialogViewModel()
        {
            ReadMoreCommand = new RelayCommand(param => ReadMoreClick());
            OkCommand = new RelayCommand(param => OkClick());
            NewerShowAgainCommand = new RelayCommand(param => NewerShowClick());
        }

        /// <summary>
        /// Only WebException and Win32Exception are caught and shown in an alert; any other
        /// exception propagates.
        /// </summary>
        private void ReadMoreClick()
        {
            try
            {
                Process.Start("http://www.vendor.example/Software_download/Compatibility");
            }
            catch (WebException webex) {
                RadWindow.Alert(webex?.ToString() ?? "");
            }
            catch (Win32Exception w32ex) {
                RadWindow.Alert(w32ex?.ToString() ?? "");
            }
        }

        /// <summary>
        /// If the key does not exist nothing is written, but the dialog still closes.
        /// </summary>
        private void NewerShowClick()
        {
            var regkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Cyveto syteLor Solutions", true);
            if (regkey != null)
            {
                // Stores 0 as a DWORD named Pristine; the key was opened writable above.
                regkey.SetValue("Pristine", 0, RegistryValueKind.DWord);
                regkey.Close();
            }
            OkClick();
        }

        private void OkClick()
        {
            // With no subscriber nothing happens and the dialog stays open.
            if (CloseWindow != null)
                CloseWindow(this,null);
        }
    }
}
