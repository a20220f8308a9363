/*
 * Backs a dialog for managing the field device IP addresses kept by an IAddConnectionModel. The
 * constructor loads the stored list; Add and Remove each write through the model and then reload
 * the whole list from it. The visible list therefore always mirrors what the model returns, never
 * local edits. Adding checks the address typed into IpAddressContext against the direct mode host
 * list, the current list and IP syntax, in that order. Only a successful add or a cancel raises
 * CloseWindow. Each failed check shows an alert and leaves the dialog open.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Common.Models;
using Suite.Module.Common.Views;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using Telerik.Windows.Controls;

namespace Suite.Module.Common.ViewModels
{
    public class AddConnectionViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        private readonly IAddConnectionModel _model;
        private ObservableCollection<string> _fieldDevices;
        private string _selectedFieldDevice;
        private bool _canRemoveDevices;

        public AddConnectionViewModel(IAddConnectionModel model)
        {
            _model = model;

            CancelCommand = new RelayCommand(param => CancelClick());
            AddCommand = new RelayCommand(param => AddClick());
            RemoveCommand = new RelayCommand(param => RemoveClick());
          
            // The collection is rebuilt from the model here and after every change, and each
            // rebuild raises a property change for the view.
            FieldDevices = new ObservableCollection<string>(_model.LoadDevices());

            // Derives the remove flag from the loaded list, so an empty store starts with removal
            // disabled.
            UpdateRemoveButton();           
        }

        public event System.EventHandler CloseWindow;

        public ICommand CancelCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand RemoveCommand { get; set; }

        /// <summary>
        /// Must be set by the view before AddCommand runs, because AddClick and IsIpAddressValid
        /// read CompleteIpAddress from it.
        /// </summary>
        public IpAddressView IpAddressContext { get; set; }

        public ObservableCollection<string> FieldDevices
        {
            get => _fieldDevices;
            set
            {
                _fieldDevices = value;
                OnPropertyChanged(() => FieldDevices);
            }
        }

        public string SelectedFieldDevice
        {
            get => _selectedFieldDevice;
            set
            {
                _selectedFieldDevice = value;
                OnPropertyChanged(() => SelectedFieldDevice);
            }
        }

        public bool CanRemoveDevices
        {
            get => _canRemoveDevices;
            set
            {
                _canRemoveDevices = value;
                OnPropertyChanged(() => CanRemoveDevices);
            }
        }

        private void CancelClick()
        {
            if (CloseWindow != null)
            {
                CloseWindow(this, null);
            }
        }

        /// <summary>
        /// With no selection nothing happens; otherwise the device is removed through the model and
        /// the list and remove flag are recomputed.
        /// </summary>
        private void RemoveClick()
        {
            if (SelectedFieldDevice != null)
            {
                _model.RemoveDevice(SelectedFieldDevice);
              
                FieldDevices = new ObservableCollection<string>(_model.LoadDevices());
                UpdateRemoveButton();
            }
        }

        /// <summary>
        /// The flag is true only while at least one device is listed; for example, removing the
        /// last entry turns it off.
        /// </summary>
        private void UpdateRemoveButton()
        {
            CanRemoveDevices = false;
            if (FieldDevices.Count > 0)
            {
                CanRemoveDevices = true;
            }
        }


        /// <summary>
        /// Order matters: a direct mode address is rejected even when it is also well formed, and a
        /// duplicate is reported before its syntax is checked.
        /// </summary>
        private void AddClick()
        {
            if (FieldDeviceSettings.FieldHostList.Contains(IpAddressContext.CompleteIpAddress))
            {
                RadWindow.Alert("This IP-Address is already added internally\nbecause it is a Direct mode IP-Address");
                return;
            }

            if (!FieldDevices.Contains(IpAddressContext.CompleteIpAddress))
            {
                if (IsIpAddressValid())
                {
                    // Set before saving; the reload below replaces the list, and the flag is not
                    // recomputed after it.
                    CanRemoveDevices = true;
                    _model.SaveDevice(IpAddressContext.CompleteIpAddress);

                    FieldDevices = new ObservableCollection<string>(_model.LoadDevices());

                    if (CloseWindow != null)
                    {
                        CloseWindow(this, null);
                    }
                }
                else
                {               
                    // The active window becomes the alert's owner; if none is active the owner is
                    // null.
                    var currentWindow =
                        Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    
                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = "The IP Address you have entered is not valid.",
                                        Header = "Not valid IP Address",
                                        Owner = currentWindow
                    });
                }
            }
            else
            {
                RadWindow.Alert("This IP-Address already exists");
            }
        }

        private bool IsIpAddressValid()
        {
            var isValid = false;

            if (!string.IsNullOrEmpty(IpAddressContext.CompleteIpAddress) &&
                IPAddress.TryParse(IpAddressContext.CompleteIpAddress, out var ipAddress))
            {
                // Any other address family leaves isValid false.
                switch (ipAddress.AddressFamily)
                {
                    case AddressFamily.InterNetwork:
                        isValid = true;
                        break;

                    case AddressFamily.InterNetworkV6:
                        isValid = true;
                        break;
                }
            }

            return isValid;
        }
    }
}
