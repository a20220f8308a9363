using log4net;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Suite.Module.Common.Views;
using Suite.Module.DataLogger.Interfaces;
using Suite.Module.DataLogger.Models;
using Suite.ServiceAgent;
using Suite.Utilities.Progressdialog;
using SciChart.Charting.Model.DataSeries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Suite.Device.Interfaces;
using SciChart.Charting.Visuals.Axes;

namespace Suite.Module.DataLogger.ViewModels
{
    public class StoxAnalyzeViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly Dispatcher _mainDispatcher;
        private readonly DispatcherTimer _updateUiTimer;
        private IStoxResultViewModel _resultData;
        private RadWindow _commentWindow = new RadWindow();

        private const int MAX_OPTODE_SAMPLE_INTERVAL = 1;
        private const long MAX_LOADED_POINTS = 8000000;

        private int _chartInterval;


        private Boolean _isManualCalculate;

        private long _loggerId;
        private string _loggerExperimentName;
        private DateTime _startTime;
        private List<ChartObject> dataList;
        private StoxExportModel _eModel;

        public ICommand CalculateCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand ExportCommand { get; set; }

        public IStoxChartViewModel Chart { get; set; }
        public IStoxResultViewModel ResultData
        {
            get { return _resultData; }
            set
            {
                 _resultData = value;
                OnPropertyChanged(() => ResultData);
            }
        }

        public bool IsMeasuring { get; set; }

        public StoxAnalyzeViewModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;

            Chart = new StoxChartViewModel(_appInfrastructure);
            ResultData = new StoxResultViewModel(_appInfrastructure, new StoxResultModel());
            ResultData.ExportDataChanged += (sender, e) => Export();


            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                OnPropertyChanged(() => IsMeasuring);

               _updateUiTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

            }

            CalculateCommand = new RelayCommand(param => StartCalculation(), param => CanCalculate(param));
            SaveCommand = new RelayCommand(param => SaveAnalysis(), param => CanSave(param));
            ExportCommand = new RelayCommand(param => Export(), param => CanExport(param));

            _appInfrastructure.Messenger.Register<MsgRequestProjectItemDelete>(this, OnRequestProjectItemDelete);
            _appInfrastructure.Messenger.Register<MsgDeleteStoxAnalysis>(this, DeleteStoxAnalysis);
        }

        private Boolean CanCalculate(object obj)
        {
            if (Chart != null)
            {
                return true;
            }
            return false;
        }
        private Boolean CanSave(object obj)
        {
            if (ResultData.Result.Measurements.Count > 0)
            {
                return true;
            }
            return false;
        }
        private Boolean CanExport(object obj)
        {
            if (ResultData.Result.Measurements.Count > 0 && Chart.AnalysisId > 0)
            {
                return true;
            }
            return false;
        }
        private bool CanExport()
        {
            if (ResultData.Result.Measurements.Count > 0)
            {
                return true;
            }
            return false;
        }
        

        private MsgRequestProjectItemDelete latestRequestmsg;
        private MsgDeleteStoxAnalysis latestDeletemsg;
        private void DeleteStoxAnalysis(MsgDeleteStoxAnalysis message)
        {
            //only handle message once

            Boolean canDelete;
            try
            {
                using (ExperimentDB _db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    canDelete = _db.StoxAnalysisSettings.Where(a => a.Id == message.AnalysisId).ToList().Count > 0 ? true : false;

                }
            }
            catch (Exception ex)
            {
                canDelete = false;
            }

            if (message != latestDeletemsg && canDelete)
            {
                long analysisId = message.AnalysisId;
                Chart.DeleteStoxAnalysis(analysisId);
                MsgProjectItemAdded message2 = new MsgProjectItemAdded
                {
                    ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId
                };
                _appInfrastructure.Messenger.Send(message2);
            }
            latestDeletemsg = message;
        }

        private void Calculate()
        {
            if (Chart != null)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {

                    ProgressDialog.Execute(Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive), "Analyzing data", bw =>
                    {
                        ProgressDialog.Report(bw, "Finding measurements...");

                        UpdateCalculations();
                        ResultData.Data = Chart.RawData;
                        ResultData.Calculate(Chart.StartingPosition, Chart.ZeroStart, Chart.ZeroEnd, Chart.MeasureStart, Chart.MeasureEnd, Chart.EndingPosition);
                        ProgressDialog.Report(bw, "Finding means...");

                    }, ProgressDialogSettings.WithSubLabel);
                    ResultData.invokeAnalyzed();
                }));
            }
        }


        private void StartCalculation()
        {
            if (!AnalysisThreadIsRunning)
            {
                Thread t = new Thread(this.Calculate);
                t.Start();
            }
        }

        private void OnRequestProjectItemDelete(MsgRequestProjectItemDelete message)
        {
            Boolean canDelete;
            using (ExperimentDB _db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                try
                {
                    canDelete = _db.StoxAnalysisSettings.Where(a => a.Id == message.ProjectItemId).ToList().Count > 0 ? true : false;
                }
                catch (Exception ex)
                {
                    canDelete = false;
                }
            }

            if (message.ProjectItemType == ExperimentType.Stox && message != latestRequestmsg && canDelete)

            {
                _appInfrastructure.Messenger.Send(new MsgRespondProjectItemDelete
                {
                    CanDeleteProjectItem = true,
                    ExperimentId = message.ExperimentId,
                    ProjectItemId = message.ProjectItemId,
                    ProjectItemType = message.ProjectItemType,
                    ProjectItemName = message.ProjectItemName
                });
            }
            latestRequestmsg = message;
        }


        private void Export()
        {
            ResultData.Export(Chart.AnalysisId);
        }

        public void UpdateCalculations()
        {
            //update chart data-bindings
            OnPropertyChanged(() => Chart);
        }

        internal void FindItem(DateTime time)
        {
            ResultData.Focus = time;
        }

        internal void Focus(int i)
        {
                Measurement measurement = ResultData.Result.Measurements[i];

                DateTime start = measurement.Start.AddMinutes(-1);
                DateTime end = measurement.Stop.AddMinutes(1);

                double yMax = (double)((DataSeries<DateTime, double>)measurement.Measure).YMax * 1.5;
                double yMin = (double)((DataSeries<DateTime, double>)measurement.Zero).YMin;

                Chart.Focus(start, end, yMax, yMin);
        }

        public void SaveAnalysis()
        {
            if (!CanSave(1))
            {
                return;
            }
            Chart.SaveAnalysis();
            _appInfrastructure.Messenger.Send<MsgProjectItemAdded>(new MsgProjectItemAdded());
        }



        public void LoadAnalysis(long id)
        {
            Chart.LoadAnalysis(id);
            Calculate();
        }
        public void ClearAnalysis()
        {
            _appInfrastructure.Messenger.Send<MsgClearStoxAnalysis>(new MsgClearStoxAnalysis() { AnalysisId = Chart.AnalysisId });
            ResultData.Clear();
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private long Id { get; set; }
        private int SensorId { get; set; }
        private Boolean AnalysisThreadIsRunning { get; set; }

        public void LoadAnalysis(long id, int sensorId)
        {
            Id = id;
            SensorId = sensorId;

            if (!AnalysisThreadIsRunning)
            {
                Thread t = new Thread(this.LoadAnalysisWork);
                t.Start();
               
            }
            
        }

        private void LoadAnalysisWork()
        {
            AnalysisThreadIsRunning = true;

            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
                ((StoxChartViewModel)Chart).CreateLoadedDatasetSeries(SensorId);
                IList<ChartObject> chartItems = ((StoxChartViewModel)Chart).LoadData(SensorId);
                ((StoxChartViewModel)Chart).AddPoints(chartItems);
                Chart.LoadAnalysis(Id, SensorId);
                Calculate();
                Mouse.OverrideCursor = null;
            }));

            AnalysisThreadIsRunning = false;
        }


    }
}
