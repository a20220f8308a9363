/*
 * Backs the product registration window. On construction it reads the trial and licence state
 * once, builds the trial text and picks which of the two licence panels is shown. Four commands
 * then start a trial, activate a key, remove a key or close the window. A trial start, a
 * successful activation or a confirmed removal each goes through RaiseLicenseConfirmedValid, which
 * notifies the owner and may name one product. Key validity is recomputed on every edit of
 * LicenseNumber and checked again when activation runs, and every dialog is parented to the
 * currently active application window.
 */
using Suite.Foundation;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using ViewModelBase = Suite.Infrastructure.ViewModels.ViewModelBase;

namespace Suite.Module.Common.ViewModels
{
    public class RegisterLicenseViewModel : ViewModelBase
    {
        /// <summary>
        /// Result of the latest length and key check on the typed number; it starts false and is
        /// recomputed only when LicenseNumber is set.
        /// </summary>
        private bool _isLicenseValid;
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Starts as an empty string, so a view bound to LicenseNumber reads empty text before
        /// anything is typed.
        /// </summary>
        private String _licenseNumber = "";
        private String _trialDaysLeft;
        /// <summary>
        /// These two are set as a pair in the constructor, so one licence panel is Visible and the
        /// other Hidden, which keeps its layout space.
        /// </summary>
        private Visibility _hasNoLicenseVisibility;
        private Visibility _hasLicenseVisibility;

        #region Constructor

        public RegisterLicenseViewModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
            // The command parameter is ignored by all four handlers.
            ActivateLicenseCommand = new RelayCommand(param => ActivateLicenseClick());
            RemoveLicenseCommand = new RelayCommand(param => RemoveLicenseClick());
            CloseCommand = new RelayCommand(param => CloseClick());
            ActivateTrialCommand = new RelayCommand(param => ActivateTrialClick());

            // Trial text: a registered trial with 5 days left gives "Days left of this trial: 5",
            // a registered trial with 0 or fewer days gives "Trial is over", and an unregistered
            // trial gives "Trial is not started yet".
            if (TrialHandler.IsTrialRegistered())
            {
                int days = TrialHandler.GetTrialDaysLeft();

                if (days > 0)
                    TrialDaysLeft = "Days left of this trial: " + days;
                else
                    TrialDaysLeft = "Trial is over";
            }
            else
                TrialDaysLeft = "Trial is not started yet";

            // The panel choice is made only here in this class; the activate and remove handlers
            // do not change either visibility.
            if (License.IsSerialKeyEntered)
            {
                HasLicenseVisibility = Visibility.Visible;
                HasNoLicenseVisibility = Visibility.Hidden;
            }
            else
            {
                HasLicenseVisibility = Visibility.Hidden;
                HasNoLicenseVisibility = Visibility.Visible;
            }


            // CanTrialBeStarted is computed from TrialHandler on every read, so bindings re-read
            // it only when a change notification is raised.
            OnPropertyChanged(() => CanTrialBeStarted);
            
            // IsLicenseValid stays false until LicenseNumber is set to a 13-character key that
            // passes CheckLicenseKey.
            IsLicenseValid = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// The first call registers the trial, refreshes CanTrialBeStarted and the day text, and
        /// notifies the owner. Later calls while the trial is still valid show an alert, and calls
        /// after it has expired do nothing.
        /// </summary>
        private void ActivateTrialClick()
        {
            if (!TrialHandler.IsTrialRegistered())
            {
                TrialHandler.RegisterTrial();
                OnPropertyChanged(() => CanTrialBeStarted);

                int days = TrialHandler.GetTrialDaysLeft();

                // If the new trial reports zero or fewer days, the text stays as it was, which is
                // "Trial is not started yet" when the window opened without a trial.
                if (days > 0)
                    TrialDaysLeft = "Days left of this trial: " + days;

                RaiseLicenseConfirmedValid();
            }
            else if (TrialHandler.IsTrialRegistered() && TrialHandler.IsTrialStillValid())
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = "Your 14-days trial has already been registered.\nThis is only possible to do once.",
                    Header = "Trial can only be registered once",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        /// <summary>
        /// The key is checked again with CheckLicenseKey alone, without the 13-character rule that
        /// the LicenseNumber setter adds. On success the machine's hardware id is stored under
        /// "HardwareId" first, then the key is added, and only then is the approval shown.
        /// </summary>
        private void ActivateLicenseClick()
        {
            if (License.CheckLicenseKey(LicenseNumber))
            {
                LicenseFileHandler.SetValue("HardwareId", HardwareHelpers.GetHardwareId());
                License.AddLicenseValue(LicenseNumber);

                // Owner is the single window whose IsActive is true, or null when no window is
                // active.
                RadWindow.Alert(new DialogParameters
                {
                    Content = "Your license is approved!",
                    Header = "Register product",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });

                RaiseLicenseConfirmedValid();
            }
            else
            {
                // A rejected key stores nothing and raises no event.
                RadWindow.Alert(new DialogParameters
                {
                    Content = "License is invalid! Please contact Northwind Instruments.",
                    Header = "Register product",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        /// <summary>
        /// Confirm does not hand back the answer here; the user's choice arrives in the Closed
        /// callback, which passes it to RemoveLicenseKey.
        /// </summary>
        private void RemoveLicenseClick()
        {
            RadWindow.Confirm(new DialogParameters
            {
                Content = "This will deactivate license on this pc.\n\nProceed?",
                Header = "Unregister product",
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),

                Closed = (s, eargs) => RemoveLicenseKey(eargs)
            });
        }

        private void RemoveLicenseKey(WindowClosedEventArgs eventArg)
        {
            // DialogResult is a nullable bool, so only an explicit confirmation removes the key;
            // cancelling or closing the dialog leaves the licence in place.
            if (eventArg.DialogResult == true)
            {
                License.RemoveLicenseValue();

                RadWindow.Alert(new DialogParameters
                {
                    Content = "Your license is now deactivated!",
                    Header = "Unregister product",
                    Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                });

                // The same notification as activation is raised so the owner refreshes; the
                // product events then follow whatever licence flags remain after removal.
                RaiseLicenseConfirmedValid();
            }
        }

        /// <summary>
        /// Tells the owner that the licence state changed, and, when a product is licensed now, the
        /// first licensed of Profile, Rate and Field, so that one confirmation starts one product.
        /// </summary>
        private void RaiseLicenseConfirmedValid()
        {
            LicenseConfirmedValid?.Invoke(this, null);

            if (License.CheckForLicensedProductProfile)
                LicenseConfirmedValidProfile?.Invoke(this, null);
            else if (License.CheckForLicensedProductRate)
                LicenseConfirmedValidRate?.Invoke(this, null);
            else if (License.CheckForLicensedProductField)
                LicenseConfirmedValidField?.Invoke(this, null);
        }

        private void CloseClick()
        {
            CloseWindow?.Invoke(this, null);
        }

        #endregion

        #region Properties

        public string LicenseNumber
        {
            get { return _licenseNumber; }
            set
            {
                // Validity is set before the value is stored. A length other than 13, for example
                // 12 characters, gives false without calling CheckLicenseKey, because && stops at
                // the first false.
                IsLicenseValid = value.Length == 13 && License.CheckLicenseKey(value);
                _licenseNumber = value;
                OnPropertyChanged(() => LicenseNumber);
            }
        }

        public bool CanEnterLicenseNumber => License.IsSerialKeyEntered == false;

        public bool IsLicenseValid
        {
            get { return _isLicenseValid; }
            set
            {
                _isLicenseValid = value;
                OnPropertyChanged(() => IsLicenseValid);
            }
        }


        public String TrialDaysLeft
        {
            get { return _trialDaysLeft; }
            set { _trialDaysLeft = value; OnPropertyChanged(() => TrialDaysLeft); }
        }

        public Visibility HasLicenseVisibility
        {
            get { return _hasLicenseVisibility; }
            set { _hasLicenseVisibility = value; OnPropertyChanged(() => HasLicenseVisibility); }
        }

        public Visibility HasNoLicenseVisibility
        {
            get { return _hasNoLicenseVisibility; }
            set { _hasNoLicenseVisibility = value; OnPropertyChanged(() => HasNoLicenseVisibility); }
        }

        /// <summary>
        /// Read live from TrialHandler on each get; bindings see a change only after
        /// OnPropertyChanged is raised for it, which happens in the constructor and after trial
        /// registration.
        /// </summary>
        public bool CanTrialBeStarted
        {
            get { return !TrialHandler.IsTrialRegistered(); }
        }

        #endregion

        #region General commands

        public System.Windows.Input.ICommand ActivateLicenseCommand { get; set; }
        public System.Windows.Input.ICommand RemoveLicenseCommand { get; set; }
        public System.Windows.Input.ICommand CloseCommand { get; set; }
        public System.Windows.Input.ICommand ActivateTrialCommand { get; set; }

        #endregion

        //Events
        public event EventHandler CloseWindow;
        /// <summary>
        /// Raised on every trial start, successful key activation and confirmed removal; at most
        /// one of the three product events below follows each raise.
        /// </summary>
        public event EventHandler LicenseConfirmedValid;
        public event EventHandler LicenseConfirmedValidProfile;
        public event EventHandler LicenseConfirmedValidRate;
        public event EventHandler LicenseConfirmedValidField;
    }
}
