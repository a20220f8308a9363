/*
 * Declares the contract for running a profiling session: starting, stopping, pausing and resuming
 * it, moving or stopping the motors and reading their positions. It also exposes the measured
 * chart series and the scan parameters, such as start, end, step size, cycles, delays and
 * replicates. State changes are announced through four plain EventHandler events that carry no
 * data, so a subscriber reads the matching property, such as StatusMessage, IsProfilingPaused or
 * DataSeries, after the event fires.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Module.Motors.Models;
using Suite.Module.Profiling.ViewModels;

namespace Suite.Module.Profiling.Interfaces
{
    public interface IProfilingModel
    {
        void StartProfiling();
        void StopProfiling(bool hasUserStoppedProfiling);
        void Resume();
        void Pause();

        event EventHandler ProfilingEnded;
        event EventHandler SensorLinePointsChanged;
        event EventHandler StatusMessageChanged;
        event EventHandler ProfilingPropertyChanged;

        bool ShowCalibratedData { get; set; }

        MotorSettingsViewModel MotorSettings { get; set; }
        ObservableCollection<Models.SensorChartSeries> DataSeries { get; set; }
        bool IsProfilingPaused { get; set; }

        void AddComment(DateTime time, string comment);

        void Disconnect();

        string GetProfileExperimentName(long profileExperimentId);

        /// <summary>
        /// Returns motors to safe
        /// </summary>
        void ReturnMotorsToSafe();

        int GetMotorPosition(MotorAxis axis);

        IList<ISensor> SelectedSensors { get; set; }

        string StatusMessage { get; set; }

        ObservableCollection<Models.SensorChartSeries> OldDataSeries { get; set; }
        long ProfileExperimentId { get; set; }

        /// <summary>
        /// Start, End, StepSize and Safe are ints, matching the int that GetMotorPosition returns,
        /// while the delay, waiting and measuring periods are doubles.
        /// </summary>
        int Start { get; set; }
        int End { get; set; }
        int StepSize { get; set; }
        int NumberOfCycles { get; set; }
        double DelayBetween { get; set; }
        double WaitBeforeMeasures { get; set; }
        double MeasurePeriods { get; set; }
        int Safe { get; set; }
        int RemainingCycles { get; set; }

        int Replicates { get; set; }

        int SensorAngle { get; set; }
        bool IsNewRecorder { get; set; }
        List<MotorModel> ProfileMotors { get; set; }
        long ProfileNumber { get; set; }

        bool ShowAllProfiles { get; set; }
        void AbortMotorMotion();
    }
}
