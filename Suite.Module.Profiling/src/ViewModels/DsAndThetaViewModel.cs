/*
 * Keeps one table row per diffusion zone and fills each row's DiffusionCoefficient from
 * Concentration, scaled by 0.00001, using the equation string picked from DiffusionEquations.
 * Changing the equation, Concentration or TableData, or turning ManualDs off, recalculates every
 * row. A row's porosity edit also recalculates every row, but only while ManualDs is off.
 * Concentration comes from a modal dialog that reuses one resolved DiffusionCalculationView each
 * time it opens. Confirm and Cancel only raise events; the host decides what to keep and closes
 * the window.
 */
using Suite.Utilities.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Profiling.Views;
using Telerik.Windows.Controls;

namespace Suite.Module.Profiling.ViewModels
{
    public class DsAndThetaViewModel : Infrastructure.ViewModels.ViewModelBase
    {

        /// <summary>
        /// TableData must be assigned before DiffusionZones is ever set, because that setter reads
        /// TableData.Count. Setting ManualDs last runs a recalculation over the still empty table,
        /// and with no equation chosen any row would get 0.
        /// </summary>
        public DsAndThetaViewModel(IAppInfrastructure appInfrastructure)
        {
            O2Table = new RelayCommand(param => O2TableClick());
            Cancel = new RelayCommand(param => CancelClick());
            Confirm = new RelayCommand(param => ConfirmClick());

            DiffusionEquations = new ObservableCollection<string>
            {
                "DS = Por*D",
                "DS = Por^2*D",
                "DS = D/(1+3*(1-Por))"
            };

            TableData = new ObservableCollection<DsAndThetaTableData>();
            _concentrationView = (DiffusionCalculationView)DependencyResolver.Instance.Get<DiffusionCalculationView>(appInfrastructure.AppContext);
            ManualDs = false;
        }

        /// <summary>
        /// Passing a row recomputes only that row; with null, every row in TableData is recomputed.
        /// </summary>
        public void RefreshDiffusionCalculation(DsAndThetaTableData tableData = null)
        {
            if (tableData != null)
            {
                tableData.DiffusionCoefficient = GetCalculationResult(tableData);
                return;
            }

            foreach (DsAndThetaTableData item in TableData)
            {
                item.DiffusionCoefficient = GetCalculationResult(item);
            }
        }

        /// <summary>
        /// The case strings must match the DiffusionEquations entries exactly; a null or other
        /// string gives 0. Example with Concentration 150, so a scaled value of 0.0015, and
        /// Porosity 0.5: Por*D gives 0.00075, Por^2*D gives 0.000375, and D/(1+3*(1-Por)) gives
        /// 0.0015/2.5 = 0.0006.
        /// </summary>
        private double GetCalculationResult(DsAndThetaTableData tableData)
        {
            const double scalingFactor = 0.00001;
            var concentrationScaled = Concentration * scalingFactor;

            switch (SelectedDiffusionEquation)
            {
                case "DS = Por*D":
                    return tableData.Porosity * concentrationScaled;

                case "DS = Por^2*D":
                    return tableData.Porosity * tableData.Porosity * concentrationScaled;

                case "DS = D/(1+3*(1-Por))":
                    return concentrationScaled / (1 + 3 * (1 - tableData.Porosity));

                default:
                    return 0;
            }
        }

        #region Event Delegates
        public event EventHandler CloseWindow;
        public event EventHandler SetTableDataAndCloseWindow;
        #endregion

        #region Commands
        public ICommand O2Table { get; set; }
        public ICommand Confirm { get; set; }
        public ICommand Cancel { get; set; }

        private void CancelClick()
        {
            CloseWindow?.Invoke(this, null);
        }

        private void ConfirmClick()
        {
            SetTableDataAndCloseWindow?.Invoke(this, null);
        }

        /// <summary>
        /// The window's owner is the single active application window, or none if no window is
        /// active.
        /// </summary>
        private void O2TableClick()
        {
            var window = new RadWindow
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Header = "Calculate diffusion",
                Content = _concentrationView,
                IsTopmost = true,
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                BorderThickness = new Thickness(2),
                BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0))
            };

            var model = (DiffusionCalculationViewModel)_concentrationView.DataContext;
            // Refreshes Diffusion from the dialog's current inputs before the window is shown.
            model.UpdateConcentration();
            model.CloseWindow += (a, e) => { window.Close(); };
            // Assigning Concentration recomputes every row through its setter; the value is
            // narrowed to float.
            model.SetConcentration += (a, e) =>
            {
                Concentration = (float)model.Diffusion;
                window.Close();
            };
            // The view is let go as the window closes, so the next window can take it as content.
            window.Closed += (a, e) => { window.Content = null; };

            // ShowDialog blocks until one of the handlers above closes the window.
            window.ShowDialog();
        }
        #endregion

        #region Properties
        private long _start;
        public long Start
        {
            get { return _start; }
            set
            {
                _start = value;
                OnPropertyChanged(() => Start);
            }
        }

        private long _end;
        public long End
        {
            get { return _end; }
            set
            {
                _end = value;
                OnPropertyChanged(() => End);
            }
        }

        private string _selectedDiffusionEquation;
        public string SelectedDiffusionEquation
        {
            get { return _selectedDiffusionEquation; }
            set
            {
                _selectedDiffusionEquation = value;
                OnPropertyChanged(() => SelectedDiffusionEquation);
                // Every row is recomputed with the new formula, even while ManualDs is on.
                RefreshDiffusionCalculation();
            }
        }

        public ObservableCollection<string> DiffusionEquations { get; set; }

        private ObservableCollection<DsAndThetaTableData> _tableData;
        public ObservableCollection<DsAndThetaTableData> TableData
        {
            get { return _tableData; }
            set
            {
                _tableData = value;
                OnPropertyChanged(() => TableData);
                RefreshDiffusionCalculation();
            }
        }

        private int _diffusionZones;
        /// <summary>
        /// New rows get Porosity 1 before RefreshCalculation is subscribed, so no event fires for
        /// them; each is computed once on its own instead. Zero or a negative count removes every
        /// row, and the removal loop stops at an empty table. If the count already matches, neither
        /// loop runs and no change is raised.
        /// </summary>
        public int DiffusionZones
        {
            get { return _diffusionZones; }
            set
            {
                _diffusionZones = value;

                // Rows are added or removed until there is one per zone; e.g. 1 to 4 adds three.
                while (TableData.Count < _diffusionZones)
                {
                    var data = new DsAndThetaTableData
                    {
                        Start = 0,
                        End = 0,
                        Porosity = 1,
                    };

                    data.RefreshCalculation += OnRefreshCalculation;

                    TableData.Add(data);
                    OnPropertyChanged(() => DiffusionZones);
                    _previousDiffusionZones = _diffusionZones;

                    RefreshDiffusionCalculation(data);
                }
                while (TableData.Count >= 1 && TableData.Count > _diffusionZones)
                {
                    TableData.RemoveAt(TableData.Count - 1);
                    OnPropertyChanged(() => DiffusionZones);
                    _previousDiffusionZones = _diffusionZones;
                }
            }
        }

        /// <summary>
        /// Any row's porosity change recomputes all rows, not only the sender. While ManualDs is
        /// on, nothing is recomputed, so manually entered coefficients stay.
        /// </summary>
        public void OnRefreshCalculation(object sender, EventArgs e)
        {
            if (ManualDs == false)
            {
                RefreshDiffusionCalculation();
            }
        }

        private float _concentration;
        public float Concentration
        {
            get { return _concentration; }
            set
            {
                _concentration = value;
                OnPropertyChanged(() => Concentration);
                // Every row is recomputed, whether the value came from the dialog or from a
                // binding.
                RefreshDiffusionCalculation();
            }
        }

        private bool _saveDsAndThetaSettings;
        public bool SaveDsAndThetaSettings
        {
            get { return _saveDsAndThetaSettings; }
            set
            {
                _saveDsAndThetaSettings = value;
                OnPropertyChanged(() => SaveDsAndThetaSettings);
            }
        }

        private bool _manualDs;
        public bool ManualDs
        {
            get { return _manualDs; }
            set
            {
                _manualDs = value;
                OnPropertyChanged(() => ManualDs);

                // Turning manual entry off overwrites all coefficients with calculated ones;
                // turning it on leaves the current values in place.
                if (_manualDs == false)
                {
                    RefreshDiffusionCalculation();
                }
            }
        }
        #endregion

        private int _previousDiffusionZones;
        /// <summary>
        /// Resolved once in the constructor and shown by every dialog this view model opens.
        /// </summary>
        private readonly DiffusionCalculationView _concentrationView;
    }
}
