/*
 * Contract for a sensor chart view model. It binds to a logger, an analysis and a sensor, keeps
 * zero and measurement window marks and the visible range, loads chart points and adds them,
 * drives zoom and scroll, and saves, loads or deletes analyses. Three events report point updates,
 * series creation and clearing.
 */
namespace Suite.Module.DataLogger.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Suite.Infrastructure;
    using Suite.Module.Common.ViewModels;
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Charting.Visuals;

    public interface IStoxChartViewModel
    {
        SensorChartSeriesModel Data { get; set; }

        event EventHandler UpdatePointsChanged;

        event EventHandler CreateSeriesChanged;

        event EventHandler ClearDataChanged;

        ISciChartSurface Chart { get; set; }

        /// <summary>
        /// Kept as a long here, although the two-argument LoadAnalysis takes the sensor id as an
        /// int.
        /// </summary>
        long sensorId { get; set; }

        long LoggerId { get; set; }

        long AnalysisId { get; set; }

        /// <summary>
        /// These four timestamps bound the zero window and the measurement window.
        /// </summary>
        DateTime ZeroStart { get; set; }

        DateTime ZeroEnd { get; set; }

        DateTime MeasureStart { get; set; }

        DateTime MeasureEnd { get; set; }

        DateTime StartingPosition { get; set; }

        DateTime EndingPosition { get; set; }

        XyDataSeries<DateTime, double> points { get; set; }

        List<ChartObject> RawData { get; set; }

        int ChartInterval { get; set; }

        bool IsAutoCalculate { get; set; }

        void LoadAnalysis(long id);

        /// <summary>
        /// Overload that also names the sensor to load, next to the one that takes only the
        /// analysis id.
        /// </summary>
        void LoadAnalysis(long id, int sensorId);

        void SaveAnalysis();

        /// <summary>
        /// Sets the view to a time range and to a value range from top down to bottom.
        /// </summary>
        void Focus(DateTime start, DateTime end, double top, double bottom);

        void ScrollYScale();

        void ScrollXScale();

        void CreateSeries();

        void ZoomOut();

        /// <summary>
        /// The returned points have the type that AddPoints takes, so they can be passed straight
        /// to it.
        /// </summary>
        IList<ChartObject> LoadData();

        void AddPoints(IList<ChartObject> chartItems);

        void RecalYScrollY();

        void setMarkers();

        void DeleteStoxAnalysis(long id);
    }
}
