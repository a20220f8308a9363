using GalaSoft.MvvmLight.CommandWpf;
using log4net;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Module.DataLogger.Interfaces;
using Suite.Module.DataLogger.Models;
using Suite.Module.Common.Models;
using Suite.Module.Export.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Controls;

namespace Suite.Module.DataLogger.ViewModels
{
    /// <summary>
    /// View model StoxResult view
    /// </summary>
    public class StoxResultViewModel : ChartViewModelBase, IStoxResultViewModel
    {

        /// <summary>
        /// Events when series have been created
        /// </summary>
        public event EventHandler CreateSeriesChanged;
        /// <summary>
        /// Events when window has been close
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Events when something has been export in window
        /// </summary>
        public event EventHandler ExportDataChanged;
        /// <summary>
        /// Events when new data have been added to run
        /// </summary>
        public event EventHandler DataChanged;
        /// <summary>
        /// Events when new binear interval is set
        /// </summary>
        public event EventHandler BinaryIntervalChanged;
        /// <summary>
        /// Events when run window zooms ind
        /// </summary>
        public event EventHandler ZoomedInChanged;
        /// <summary>
        /// Events when continuous data pause or resume
        /// </summary>
        public event EventHandler PauseResumeDataChanged;
        /// <summary>
        /// Events when clearing the data
        /// </summary>
        public event EventHandler ClearDataChanged;
        /// <summary>
        /// Events when data analyzes is to be done
        /// </summary>
        public event EventHandler Analyzed;
        /// <summary>
        /// Events when window need to focus
        /// </summary>
        public event EventHandler Focused;

        /// <summary>
        /// Command fot the Clear button - clears the data in the ViewModel
        /// </summary>
        public ICommand ClearCommand { get; set; }
        /// <summary>
        /// Command fot the Export button - opens an export dialog
        /// </summary>
        public ICommand ExportCommand { get; set; }
     
        /// <summary>
        /// Command for the ChangeBinaryIntervalCommand button - opens the BinaryInterval dialog
        /// </summary>
        public ICommand ChangeBinaryIntervalCommand { get; set; }

        /// <summary>
        /// Gets or sets the raw data.
        /// </summary>
        public List<ChartObject> Data
        {
            get
            {
                // Data has no storage of its own and reads through Result, so reading it while
                // Result is null throws.
                return Result.RawData;
            }
            set
            {
                // Writing Data changes the shared result model, so anyone else holding that model
                // sees the new raw data too.
                Result.RawData = value;
                OnPropertyChanged(() => Data);
            }
        }

        /// <summary>
        /// Gets or sets the result model.
        /// </summary>
        public IResultModel Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
                OnPropertyChanged(() => Result);
            }
        }

        DateTime _focus;
        /// <summary>
        /// Gets or sets the time to focus on.
        /// </summary>
        public DateTime Focus
        {
            get
            {
                return _focus;
            }
            set
            {
                _focus = value;
                // Focused is raised on every set, even when the time is unchanged, and it fires
                // before the PropertyChanged notification.
                Focused?.Invoke(this, null);
                OnPropertyChanged(() => Focus);
            }
        }
        /// <summary>
        /// Initial start (selectinog interval)
        /// </summary>
        public DateTime Start { get; set; }
        /// <summary>
        /// End of the selected interval
        /// </summary>
        public DateTime End { get; set; }

        readonly IAppInfrastructure _appInfrastructure;
        Visibility _isLoadedVisibility;
        IResultModel _result;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appInfrastructure">appInfrastructure</param>
        /// <param name="model">model</param>
        public StoxResultViewModel(IAppInfrastructure appInfrastructure, IResultModel model)
        {
            _appInfrastructure = appInfrastructure;
            // Goes through the setter so a property change is raised. A null model is accepted
            // here, but Data and Calculate will then fail.
            Result = model;
            ClearCommand = new RelayCommand(() =>
            {
                Clear();
                ClearDataChanged?.Invoke(this, null);
            });
            ExportCommand = new RelayCommand(() => ExportDataChanged?.Invoke(this, null));
            ChangeBinaryIntervalCommand = new RelayCommand(() => BinaryIntervalChanged?.Invoke(this, null));
        }     

        /// <summary>
        /// Calculate analyze then window is open.
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="end"></param>
        public void Calculate(DateTime Start, DateTime ZeroStart, DateTime ZeroEnd, DateTime MeasureStart, DateTime MeasureEnd, DateTime End)
        {
            // Start and End are stored before FindMeasurements runs, so they hold the chosen span
            // even if that call throws.
            this.Start = Start;
            this.End = End;
           
            // Both the zero interval and the measurement interval are looked up inside the outer
            // Start to End span.
            Result.FindMeasurements(Start, ZeroStart, ZeroEnd, MeasureStart, MeasureEnd, End);
            
            
            // Each measurement's mean is computed first, and the result-wide mean only after, so
            // the order of these two steps is kept.
            foreach (Measurement m in Result.Measurements)
            {
                m.CalculateMean();
            }
            Result.CalculateMean();
            
            // Assigning Result to itself stores the same reference but raises PropertyChanged for
            // Result, so bindings re-read the freshly calculated values.
            Result = Result;
            Analyzed?.Invoke(this, null);
        }

        #region Clear

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);          

        /// <summary>
        /// With no result this does nothing. It resets only the zero mean and the data lists,
        /// leaves Measurements as they are, and raises no event or property change.
        /// </summary>
        public void Clear()
        {
            if (Result != null)
            {
                Result.ZeroMean = 0;
                Result.RawData = null;
                Result.CalculatedData = null;
            }
        }

        /// <summary>
        /// Raises Analyzed without recalculating, so listeners see whatever Result already holds.
        /// </summary>
        public void invokeAnalyzed()
        {
            Analyzed?.Invoke(this, null);
        }

        private StoxExportModel _eModel;

        /// <summary>
        /// Open Export options
        /// </summary>
        /// <param name="id">Id of exported session</param>
        public void Export(long id)
        {
            // Each call builds a new export model for the given session id and replaces the one
            // kept from any earlier call.
            _eModel = new StoxExportModel(Result, _appInfrastructure,id);

            ExportHelper.ShowExportDialog(_eModel);
        }

        #endregion    
    }
}
