/*
 * Contract for the live data model: timer-driven sensor sampling at Frequency, draining the
 * collected chart samples, a calibration check, and an experiment comment list with change events.
 */
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Module.Common.Models;
using System;
using System.Collections.Generic;

namespace Suite.Module.LiveData.Models
{
    public interface ILiveDataModel
    {
        double Frequency { get; set; }
       
        IEnumerable<ISensor> Sensors { get; set; }
        IList<ChartObject> GetLastSensorsData();
        bool CheckSensorsCalibrated();
        void Start();
        event EventHandler CreateSeriesChanged;
        event EventHandler CommentsChanged;
        void Disconnect();
        IList<Comment> Comments { get; set; }
        void LoadComments();
    }
}
