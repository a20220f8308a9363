/*
 * Holds a series of sensor samples, plus line and steady-state point collections, for a chart,
 * with a Y range fitted to the SensorSignal values. AddDataPoint appends one sample, refits the
 * range, and then raises change notifications for Data and LineData.
 */
using Suite.Infrastructure.ViewModels;
using Suite.Module.SlopeExperiment.Models;
using Suite.ServiceAgent;
using System;
using System.Collections.ObjectModel;
using Point = Suite.Module.SlopeExperiment.Models.Point;

namespace Suite.Module.SlopeExperiment.ViewModels {
  public class SensorChartViewModel : ViewModelBase {
    // Properties
    private ObservableCollection<SlopeData> _data;
    public ObservableCollection<SlopeData> Data
    {
      get { return _data; }
      set {
        _data = value;
        OnPropertyChanged(() => Data);
      }
    }

    private ObservableCollection<Point> _lineData;
    public ObservableCollection<Point> LineData
    {
      get { return _lineData; }
      set {
        _lineData = value;
        OnPropertyChanged(() => LineData);
      }
    }

    private ObservableCollection<Point> _steadyStateData;
    public ObservableCollection<Point> SteadyStateData {
      get { return _steadyStateData; }
      set {
        _steadyStateData = value;
        OnPropertyChanged(() => SteadyStateData);
      }
    }

    private double _minimumY;
    public double MinimumY {
      get { return _minimumY; }
      set {
        _minimumY = value;
        OnPropertyChanged(() => MinimumY);
      }
    }

    private double _maximumY;
    public double MaximumY
    {
      get { return _maximumY; }
      set
      {
        _maximumY = value;
        OnPropertyChanged(() => MaximumY);
      }
    }

    // Public methods
    public void AddDataPoint(SlopeData point) {
      Data.Add(point);
      RecalculateMinMax();

      // Data and LineData keep the same instances here, so these notifications only make bindings
      // read them again. LineData itself is not modified by this method.
      OnPropertyChanged(() => Data);
      OnPropertyChanged(() => LineData);
    }

    // Private methods
    private void RecalculateMinMax() {
      double max = 0;
      double min = 0;
      var index = 0;
      foreach(var data in Data) {
        // The first sample seeds min and max so neither starts at zero. After that the comparisons
        // for that sample change nothing.
        if(index == 0) {
          min = max = data.SensorSignal;
          index++;
        }

        double value = data.SensorSignal;

        if (value < min)
          min = value;
        if (value > max)
          max = value;
      }

      // The span is padded by 10% and rounded outward to whole numbers, e.g. signals 10 to 20 give
      // 9 to 21. A constant 5 gives 5 to 5, which the check below widens to 4 to 6.
      var differenceToExtend = Math.Abs(max-min) * 0.1;

      min = Math.Floor(min - differenceToExtend);
      max = Math.Ceiling(max + differenceToExtend);

      if(min.Equals(max)) {
        min--;
        max++;
      }

      MinimumY = min;
      MaximumY = max;

    }

    public SensorChartViewModel() {
      // All three collections start empty, so AddDataPoint can add without a null check and
      // bindings have a list from the start.
      _data = new ObservableCollection<SlopeData>();
      _lineData = new ObservableCollection<Point>();
      _steadyStateData = new ObservableCollection<Point>();

    }
  }
}
