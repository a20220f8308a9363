/*
 * Contract for the view model that shows results. It holds chart points and an IResultModel
 * together with a focus time and a start and end time, runs the calculation, exports and clears.
 * Its events cover series creation, closing, export, data changes, the binary interval, zoom,
 * pause and resume, clearing, analysis and focus.
 */
namespace Suite.Module.DataLogger.Interfaces
{
    using System;
    using System.Collections.Generic;
    using SciChart.Charting.Model.DataSeries;
    using Suite.Infrastructure;
    using Suite.Module.Common.ViewModels;
    using Suite.Module.DataLogger.Models;

    public interface IStoxResultViewModel
    {
        event EventHandler CreateSeriesChanged;

        event EventHandler Closed;

        event EventHandler ExportDataChanged;

        event EventHandler DataChanged;

        event EventHandler BinaryIntervalChanged;

        event EventHandler ZoomedInChanged;

        event EventHandler PauseResumeDataChanged;

        event EventHandler ClearDataChanged;

        event EventHandler Analyzed;

        event EventHandler Focused;

        List<ChartObject> Data { get; set; }

        IResultModel Result { get; set; }

        DateTime Focus { get; set; }

        DateTime Start { get; set; }

        DateTime End { get; set; }

        /// <summary>
        /// Takes the same six timestamps, in the same order, as IResultModel.FindMeasurements.
        /// </summary>
        void Calculate(DateTime Start, DateTime ZeroStart, DateTime ZeroEnd, DateTime MeasureStart, DateTime MeasureEnd,
            DateTime End);

        void Export(long id);

        void invokeAnalyzed();

        void Clear();
    }
}
