/*
 * One profile shown in a list, holding its id, name, data points, display brush and text. Data
 * starts as an empty collection. IsChecked starts true and acts only on a real change. It raises
 * ProfileVisibilityCheckboxChanged first and then the property change, so a listener already sees
 * the new value.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Profiling.Models;

namespace Suite.Module.Profiling.ViewModels
{
    public class SingleProfile : ViewModelBase
    {
        #region Constructor

        public SingleProfile()
        {
            Data = new ObservableCollection<ProfileData>();
        }
        #endregion

        #region Properties
        public long Id { get; set; }

        public ObservableCollection<ProfileData> Data { get; set; }
        public string ProfileName { get; set; }

        private Brush _color;
        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }

        private string _profileText;
        public string ProfileText
        {
            get { return _profileText; }
            set
            {
                _profileText = value;
                OnPropertyChanged(() => ProfileText);
            }
        }

        private bool _isChecked = true;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Setting the same value does nothing, so repeated bindings raise no events; e.g.
                // assigning true to a new profile is ignored.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    ProfileVisibilityCheckboxChanged?.Invoke(this, null);
                    OnPropertyChanged(() => IsChecked);
                }
            }
        }

        public event EventHandler ProfileVisibilityCheckboxChanged;

        #endregion
    }
}
