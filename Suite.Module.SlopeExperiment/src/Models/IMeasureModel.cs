/*
 * Declares the contract for one slope measurement: its sensor and calculation, uncalibrated and
 * calibrated signal data, line and steady-state points, and flags for measured and measuring
 * state. Every operation returns void, so callers read results from the properties and learn of
 * changes through the events, which they need to subscribe to before calling Measure or the
 * calculation methods.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.ServiceAgent;

namespace Suite.Module.SlopeExperiment.Models
{
    public interface IMeasureModel
    {
        string Name { get; set; }

        ISensor Sensor { get; set; }

        SlopeCalculation Calculation { get; set; }

        bool IsMeasured { get; set; }

        int MotorZdepth { get; set; }

        IList<SlopeData> SensorSignalPointsUncalibrated { get; set; }

        IList<SlopeData> SensorSignalPoints { get; set; }

        IList<Point> LinePoints { get; set; }

        IList<Point> SteadyStatePoints { get; set; }

        bool ShowCalibratedData { get; set; }

        bool IsMeasuring { get; set; }

        /// <summary>
        /// Read-only here, unlike the settable Samples on the settings model.
        /// </summary>
        int Samples { get;  }
        event EventHandler TurnLightOff;

        event EventHandler TurnedLightOff;

        event EventHandler LightOffTimeout;

        event EventHandler Measuring;

        event EventHandler PointsChanged;

        event EventHandler SensorLinePointsChanged;

        event EventHandler SteadyStateLinePointsChanged;

        event EventHandler CalculationResultsChanged;

        void Measure();
        void LoadMeasurement(long slopeCalculationId);
        /// <summary>
        /// The misspelled name is part of the contract, so implementers and callers have to use it
        /// as written.
        /// </summary>
        void Caluclate();
        void CalculateSteadyState();
        void CreateLine();
        void CreateSteadyStateLine();
        void SaveResults();
        void UpdateResults();
        void CloneResults();
        void Clear();
        void Export();
        void AddComment(DateTime time, string comment);
    }
}
