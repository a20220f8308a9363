using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;

namespace Suite.Module.DataLogger.ViewModels
{
    /// <summary>
    /// The logger's chart: the live data chart (series, buffering, scrolling, zoom, pause) with
    /// what a recording adds: series sized to the points a logger loads, the stored-data interval,
    /// and export handed to the logger model.
    /// </summary>
    public class ChartViewModel : LiveData.ViewModels.ChartViewModel
    {
        private readonly Dictionary<ISensor, long> _capacities = new Dictionary<ISensor, long>();
        private bool _canExport;

        public ChartViewModel(IAppInfrastructure appInfrastructure)
            : base(appInfrastructure)
        {
        }

        public event EventHandler Closed;

        public event EventHandler ExportDataChanged;

        public event EventHandler DataChanged;

        /// <summary>
        /// Raised with BinaryChangeEventArgs when another interval of the stored data is chosen.
        /// </summary>
        public event EventHandler BinaryIntervalChanged;

        public class BinaryChangeEventArgs : EventArgs
        {
            public DateTime StartTime { get; set; }
        }

        public bool CanExport
        {
            get { return _canExport; }
            set
            {
                _canExport = value;
                OnPropertyChanged(() => CanExport);
            }
        }

        public DateTime BinaryDateStart { get; set; }

        public DateTime BinaryDateEnd { get; set; }

        /// <summary>
        /// Seconds of stored data shown at once.
        /// </summary>
        public long WindowLength { get; set; }

        public void SetBinaryDataAmount(Tuple<DateTime, DateTime> amount)
        {
            if (amount == null) return;
            BinaryDateStart = amount.Item1;
            BinaryDateEnd = amount.Item2;
        }

        /// <summary>
        /// A new recording starts on an empty chart.
        /// </summary>
        public void ResetChart()
        {
            DoClear();
        }

        public void EnableChart()
        {
            if (Chart is UIElement surface && !surface.IsEnabled)
            {
                surface.IsEnabled = true;
            }
        }

        /// <summary>
        /// Stored data is shown from its start time.
        /// </summary>
        public void ResetTimeAxis(DateTime startTime)
        {
            FirstDate = DateTime.MaxValue;
            LastDate = startTime;
        }

        public void CreateSeries(IList<DataLoggerViewModel.SensorDataCapacity> sensors)
        {
            _capacities.Clear();
            foreach (var sensor in sensors)
            {
                _capacities[sensor.Sensor] = sensor.Capacity;
            }
            CreateSeries(sensors.Select(sensor => sensor.Sensor).ToList());
        }

        protected override int Capacity(ISensor sensor)
        {
            long capacity;
            return _capacities.TryGetValue(sensor, out capacity) ? (int)capacity : base.Capacity(sensor);
        }

        /// <summary>
        /// Buffers the readings; with appendPoints they go to the series at once.
        /// </summary>
        public void AddPoints(IList<ChartObject> chartItems, bool appendPoints)
        {
            AddPoints(chartItems);
            if (appendPoints)
            {
                AppendPoints(false);
            }
        }

        /// <summary>
        /// Moves the buffered readings to the series and the X axis along.
        /// </summary>
        public void AppendPoints(bool recalculateY)
        {
            ShowPoints(recalculateY);
        }

        /// <summary>
        /// With appendPoints the buffered readings go to the series first; then the Y range follows
        /// them if asked and the X axis moves along.
        /// </summary>
        public void ShowPoints(bool appendPoints, bool recalculateY)
        {
            if (appendPoints)
            {
                ShowPoints(recalculateY);
                return;
            }
            if (recalculateY)
            {
                RecalYScrollY();
            }
            ScrollXScale();
        }

        /// <summary>
        /// The logger model exports the logger's stored data.
        /// </summary>
        public override void Export()
        {
            ExportDataChanged?.Invoke(this, null);
        }
    }
}
