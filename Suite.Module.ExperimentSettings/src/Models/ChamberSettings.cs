/*
 * Holds one chamber's settings: id, number, name and volume, plus a checked flag that notifies
 * listeners. A new chamber starts unnamed, with Volume 1000 and IsMainChamberDeleted false, and
 * the service then overwrites Id, Name and Volume from stored rows.
 */
using System;
using Suite.Module.Instruments.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Suite.Module.ExperimentSettings.Models
{
    public class ChamberSettings
    {
        public long Id { get; set; }

        public decimal Number { get; set; }

        public string Name { get; set; }

        public long Volume { get; set; }

        public bool IsMainChamberDeleted { get; set; }

        public event EventHandler DoubleChamberChanged;

        private bool _isChecked;

        public bool IsChecked
        {
            get
            {
                return (_isChecked);
            }
            set
            {
                _isChecked = value;
                // Raised on every set, even when the value does not change, and always with null
                // event args.
                if (this.DoubleChamberChanged != null)
                {
                    this.DoubleChamberChanged(this, null);
                }
            }
        }

        public double VolumeConverted
        {
            // Scales Volume by one millionth, so the default 1000 gives 0.001.
            get { return 0.000001 * Volume; }
        }

        public ChamberSettings(decimal number)
        {
            IsMainChamberDeleted = false;
            Number = number;
            Name = string.Empty;
            Volume = 1000;
        }
    }
}
