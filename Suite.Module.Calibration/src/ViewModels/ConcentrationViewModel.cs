/*
 * Backs a concentration calculator window in which every input edit is pushed to the concentration
 * model, which recomputes Concentration. The inputs are temperature, salinity, pressure, relative
 * humidity, calibration gas concentration and output unit. Each of the five numeric setters ends
 * in UpdateConcentration, which hands all current inputs plus the calculator type to ReCalculate
 * and copies the model's result back. The owner picks the gas with SetCalculatorType, which also
 * resets pressure and gas concentration and drives the title and the offered unit list. Save and
 * close do no work of their own: they only raise SetConcentration and CloseWindow for the owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Suite.Device.Enums;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Models;
using Suite.Utilities.Helpers;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Calibration.ViewModels
{
    public class ConcentrationViewModel : ViewModelBase
    {
        private double _concentration;
        private readonly IConcentrationModel _model;
        private CalculatorType _calculatorType;

        private double _calGasConcentration;

        private double _salinity;

        /// <summary>
        /// Starts at 100, and CheckOuputUnit forces it back to 100 whenever a concentration unit is
        /// chosen.
        /// </summary>
        private double _relativeHumidity = 100;

        private double _pressure;

        private double _temperature;

        private bool _canSave = true;

        private string selectedOutputUnit;

        public event EventHandler CloseWindow;

        public bool CanSave
        {
            get => _canSave;
            set { _canSave = value; OnPropertyChanged(() => CanSave); }
        }

        public double Temperature
        {
            get => _temperature;
            set
            {
                _temperature = value;
                OnPropertyChanged(() => Temperature);
                // Recalculates on every assignment, including those made from the constructor and
                // from SetCalculatorType.
                UpdateConcentration();
            }
        }

        public double Salinity
        {
            get => _salinity;
            set
            {
                _salinity = value;
                OnPropertyChanged(() => Salinity);
                UpdateConcentration();
            }
        }

        public double RelativeHumidity
        {
            get => _relativeHumidity;
            set
            {
                _relativeHumidity = value;
                OnPropertyChanged(() => RelativeHumidity);
                UpdateConcentration();
            }
        }

        /// <summary>
        /// Only CheckOuputUnit changes this flag, and only the view reads it; RelativeHumidity is
        /// passed to ReCalculate whatever its value.
        /// </summary>
        private bool relativeHumidityIsRelevant = true;

        public bool RelativeHumidityIsRelevant
        {
            get => relativeHumidityIsRelevant;
            set
            {
                relativeHumidityIsRelevant = value;
                OnPropertyChanged(() => RelativeHumidityIsRelevant);
            }
        }

        public double Pressure
        {
            get => _pressure;
            set
            {
                _pressure = value;
                OnPropertyChanged(() => Pressure);
                UpdateConcentration();
            }
        }

        public double CalGasConcentration
        {
            get => _calGasConcentration;
            set
            {
                _calGasConcentration = value;
                OnPropertyChanged(() => CalGasConcentration);
                UpdateConcentration();
            }
        }
        /// <summary>
        /// CheckOuputUnit and SetUnits match on literal strings, so these Description texts must
        /// equal those literals for a chosen item to map to its unit.
        /// </summary>
        private void SetItemDescriptions()
        {

            outputItems_O2 = new List<string> { GetDescription(SensorUnit.umolL),
                GetDescription(SensorUnit.mgl),GetDescription(SensorUnit.mmHg),
                GetDescription(SensorUnit.Torr),GetDescription(SensorUnit.Pa)};

            outputItems_H2 = new List<string> { GetDescription(SensorUnit.umolL) , GetDescription(SensorUnit.nmol),
                GetDescription(SensorUnit.mgl) , GetDescription(SensorUnit.mmHg),
                GetDescription(SensorUnit.Pa)};

            outputItems_N2O = new List<string> { GetDescription(SensorUnit.umolL),
                GetDescription(SensorUnit.mgl),GetDescription(SensorUnit.mmHg),
                GetDescription(SensorUnit.Torr),
                GetDescription(SensorUnit.Pa)};

            outputItems_H2S = new List<string> { GetDescription(SensorUnit.umolL) ,
                GetDescription(SensorUnit.nmol),
                GetDescription(SensorUnit.mgl),GetDescription(SensorUnit.ug_L),GetDescription(SensorUnit.mmHg),
                GetDescription(SensorUnit.Pa)};

        }
        /// <summary>
        /// Reads the DescriptionAttribute of the enum field through reflection. A value with no
        /// attribute, or one that is not a named member so GetField returns null, falls back to its
        /// ToString name.
        /// </summary>
        public static string GetDescription(SensorUnit value)
        {
            var attr = value.GetType().GetField(value.ToString())?.GetCustomAttributes(false)
                .OfType<DescriptionAttribute>().SingleOrDefault();
            return attr != null ? attr.Description : value.ToString();
        }

        private List<string> outputItems_O2, outputItems_H2, outputItems_N2O, outputItems_H2S;

        public List<string> OutputItems
        {
            get
            {
                bool AnyNull(object[] items) => items.Any(item => item == null);

                // The four lists are built lazily on the first read, all together by
                // SetItemDescriptions.
                if (AnyNull(new object[] { outputItems_O2, outputItems_H2, outputItems_N2O, outputItems_H2S }))
                {
                    SetItemDescriptions();
                }

                // O2 and any calculator type without its own list get the oxygen list.
                switch (_calculatorType)
                {
                    case CalculatorType.N2O:
                        return outputItems_N2O;
                    case CalculatorType.H2:
                        return outputItems_H2;
                    case CalculatorType.H2S:
                        return outputItems_H2S;
                    case CalculatorType.O2:
                        return outputItems_O2;
                    default:
                        return outputItems_O2;
                }
            }
        }

        public string SelectedOutputUnit
        {
            get => selectedOutputUnit;
            set
            {
                selectedOutputUnit = value;
                // Order matters. The model's unit is set first, then CheckOuputUnit may reset
                // RelativeHumidity, which already recalculates. UpdateConcentration then runs
                // again, so the new unit is applied even when humidity did not change.
                SetUnits(selectedOutputUnit);
                CheckOuputUnit(selectedOutputUnit);
                this.UpdateConcentration();
                OnPropertyChanged(() => SelectedOutputUnit);
            }
        }

        private void CheckOuputUnit(String unit)
        {
            // Concentration units make humidity irrelevant and pin it to 100. Pressure units and
            // any other string, "µg/L" included, mark it relevant and leave its value alone.
            if (unit == "µmol/L" || 
                unit == "nmol/L" ||
                unit == "mg/L")
            {
                RelativeHumidityIsRelevant = false;
                RelativeHumidity = 100.0;
            }
            else
            {
                RelativeHumidityIsRelevant = true;
            }
        }

        public double Concentration
        {
            get => _concentration;
            set
            {
                _concentration = value;
                OnPropertyChanged(() => Concentration);
            }
        }

        /// <summary>
        /// Reads the model's current unit on every access, so it follows SetUnits.
        /// </summary>
        public string Unit => EnumHelper<SensorUnit>.GetEnumDescription(_model.Unit.ToString());

        public string MenuTitle
        {
            get
            {
                switch (_calculatorType)
                {
                    case CalculatorType.N2O:
                        return "Nitrous Oxide concentration";
                    case CalculatorType.H2:
                        return "Hydrogen concentration";
                    case CalculatorType.H2S:
                        return "Hydrogen Sulfide concentration";
                    case CalculatorType.O2:
                        return "Oxygen concentration";
                }
                // Returned for any value outside the four handled types.
                return "Invalid calculator type";
            }
        }

        public event EventHandler SetConcentration;

        public ICommand CloseWindowCommand
        {
            get;
            private set;
        }
        public ICommand SaveConcentrationCommand
        {
            get;
            private set;
        }

        public ConcentrationViewModel(IConcentrationModel model)
        {
            _model = model;
            // Temperature and Pressure go through their setters, so the constructor already calls
            // ReCalculate twice, with _calculatorType still at its default enum value.
            Temperature = 20;
            Pressure = 1013;
            CloseWindowCommand = new RelayCommand(param => Close());

            SaveConcentrationCommand = new RelayCommand(param => Save());
        }

        public void SetCalculatorType(CalculatorType value)
        {
            // Set before the setters below, because each of them recalculates with the current
            // type; one call thus makes two ReCalculate calls.
            _calculatorType = value;
            Pressure = 1013.25;
            // O2 starts from 20.946e4, which is 209460, and every other type from 1e6; any value
            // the user entered earlier is overwritten.
            if (value == CalculatorType.O2)
            {
                this.CalGasConcentration = 20.946e4;
            }
            else
            {
                this.CalGasConcentration = 1e6; 
            }
            // MenuTitle is derived from _calculatorType and has no setter, so its change is raised
            // here by hand.
            OnPropertyChanged(() => MenuTitle);

        }

        /// <summary>
        /// The string is passed to the model and then mapped to an enum and passed again, so the
        /// model receives both forms. Unlisted strings fall back to µmol/L.
        /// </summary>
        public void SetUnits(string unit)
        {
            _model.SetUnit(unit);

            switch (unit)
            {
                case "nmol/L":
                    SetUnits(SensorUnit.nmol);
                    break;
                case "µmol/L":
                    SetUnits(SensorUnit.umolL);
                    break;
                case "mg/L":
                    SetUnits(SensorUnit.mgl);
                    break;
                case "mmHg":
                    SetUnits(SensorUnit.mmHg);
                    break;
                case "Pa":
                    SetUnits(SensorUnit.Pa);
                    break;
                case "Torr":
                    SetUnits(SensorUnit.Torr);
                    break;
                case "µg/L":
                    SetUnits(SensorUnit.ug_L);
                    break;
                default:
                    SetUnits(SensorUnit.umolL);
                    break;
            }
            OnPropertyChanged(() => Unit);
        }

        /// <summary>
        /// The string overload reaches here after it has already passed the string form to the
        /// model.
        /// </summary>
        public void SetUnits(SensorUnit unit)
        {
            _model.SetUnit(unit);
            OnPropertyChanged(() => Unit);
        }

        /// <summary>
        /// Moves only the selected index; the model unit and SelectedOutputUnit stay as they are.
        /// </summary>
        public void SetUnitSelectionIndex(int unitIndex)
        {
            SelectedOutputIndex = unitIndex;
        }

        private int selectedOutputIndex = 0;

        public int SelectedOutputIndex
        {
            get => selectedOutputIndex;
            set
            {
                selectedOutputIndex = value;
                OnPropertyChanged(() => SelectedOutputIndex);
            }
        }

        /// <summary>
        /// Sends every current input on each call, so the result does not depend on which field
        /// changed.
        /// </summary>
        public void UpdateConcentration()
        {
            _model.ReCalculate(Temperature, Salinity, Pressure, CalGasConcentration, _calculatorType, RelativeHumidity);
            Concentration = _model.Concentration;
        }

        private void Save()
        {
            // Raised with null event args, so handlers can only take what they need from the
            // sender.
            SetConcentration?.Invoke(this, null);
        }

        private void Close()
        {
            CloseWindow?.Invoke(this, null);
        }
    }
}
