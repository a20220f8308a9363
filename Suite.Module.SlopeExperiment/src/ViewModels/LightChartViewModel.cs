using Suite.Infrastructure.ViewModels;
using Suite.ServiceAgent;
using System;
using System.Collections.ObjectModel;

namespace Suite.Module.SlopeExperiment.ViewModels {
  /// <summary>
  /// Holds the light chart series, with a Y range fitted to the LightSignal of its points.
  /// </summary>
  public class LightChartViewModel : ViewModelBase {
    // Properties
    private ObservableCollection<SlopeData> _data;
    public ObservableCollection<SlopeData> Data {
      get { return _data; }
      set {
        _data = value;
        OnPropertyChanged(() => Data);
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
    public double MaximumY {
      get { return _maximumY; }
      set {
        _maximumY = value;
        OnPropertyChanged(() => MaximumY);
      }
    }

    // Constructors
    public LightChartViewModel() {
      _data = new ObservableCollection<SlopeData>();
    }

    // Public methods
    public void AddDataPoint(SlopeData point) {
      Data.Add(point);
      RecalculateMinMax();
    }

    // Private methods
    private void RecalculateMinMax() {
      double max = 0;
      double min = 0;
      var index = 0;
      foreach(var data in Data) {
        if(index == 0) {
          min = max = data.LightSignal;
          index++;
        }

        double value = data.LightSignal;

        if(value < min)
          min = value;
        if(value > max)
          max = value;
      }

      // The margin is only 1%, narrower than the sensor chart's 10%. Example: 100..200 gives
      // 99..201.
      var differenceToExtend = Math.Abs(max - min) * 0.01;
      
      min = Math.Floor(min - differenceToExtend);
      max = Math.Ceiling(max + differenceToExtend);

      // A flat range is widened by one on each side, centred on the data, so a constant
      // signal of 5 plots inside the axis.
      if(min.Equals(max)) {
        min = min - 1;
        max = max + 1;
      }

      MinimumY = min;
      MaximumY = max;

    }

    
  }
}
