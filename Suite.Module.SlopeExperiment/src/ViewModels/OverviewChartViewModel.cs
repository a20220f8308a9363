/*
 * Keeps a copy of a point series with X and Y axis ranges fitted to it for a chart to bind to.
 * AddData replaces the series, then RecalculateMinMax scans it once and sets all four range
 * properties.
 */
using Suite.Infrastructure.ViewModels;
using Suite.Module.SlopeExperiment.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.ChartView;
using Point = Suite.Module.SlopeExperiment.Models.Point;

namespace Suite.Module.SlopeExperiment.ViewModels
{
  public class OverviewChartViewModel : ViewModelBase
  {
    // Properties
    private ObservableCollection<Point> _data;
    public ObservableCollection<Point> Data
    {
      get { return _data; }
      set
      {
        _data = value;
        OnPropertyChanged(() => Data);
      }
    }

    private double _minXValue;
    public double MinXValue
    {
      get { return _minXValue; }
      set
      {
        _minXValue = value;
        OnPropertyChanged(() => MinXValue);
      }
    }

    private double _maxXValue;
    public double MaxXValue
    {
      get { return _maxXValue; }
      set
      {
        _maxXValue = value;
        OnPropertyChanged(() => MaxXValue);
      }
    }

    private double _minYValue;
    public double MinYValue
    {
      get { return _minYValue; }
      set
      {
        _minYValue = value;
        OnPropertyChanged(() => MinYValue);
      }
    }

    private double _maxYValue;
    public double MaxYValue
    {
      get { return _maxYValue; }
      set
      {
        _maxYValue = value;
        OnPropertyChanged(() => MaxYValue);
      }
    }

    // Public methods
    public void AddData(IList<Point> data)
    {
      // The list is copied into a new collection. Data is set before the scan because
      // RecalculateMinMax reads it.
      Data = new ObservableCollection<Point>(data);
      RecalculateMinMax();
    }

    // Private methods
    private void RecalculateMinMax()
    {
      var max = 0.0;
      var min = 0.0;

      var max1 = 0.0;
      var min1 = 0.0;
      var index = 0;
      foreach (var point in Data)
      {
        // The first point seeds every bound so none stays pinned at the starting zeros. With no
        // points every bound stays 0 and ends as -1 to 1.
        if (index == 0)
        {
          min = max = point.Y;
          min1 = max1 = point.X;
          index++;
        }

        double value = point.Y;
        double value1 = point.X;

        if (value < min)
          min = value;
        if (value > max)
          max = value;

        if (value1 < min1)
          min1 = value1;
        if (value1 > max1)
          max1 = value1;
      }

      // Y is padded by 10% of its span and widened outward to whole numbers, e.g. 2.3 to 7.8 pads
      // by 0.55 and becomes 1 to 9.
      var differenceToExtend = Math.Abs(max - min) * 0.1;

      min = Math.Floor(min - differenceToExtend);
      max = Math.Ceiling(max + differenceToExtend);

      var differenceToExtend1 = Math.Abs(max1 - min1) * 0.05;

      // X is padded by only 5% and rounded to four decimals rather than to whole numbers, e.g. 0
      // to 100 becomes -5 to 105.
      min1 = Math.Round(min1 - differenceToExtend1, 4);
      max1 = Math.Round(max1 + differenceToExtend1, 4);

      // Equal bounds on either axis are widened by one on each side, e.g. a constant Y of 4 gives
      // 3 to 5.
      if (min.Equals(max))
      {
        min--;
        max++;
      }

      if (min1.Equals(max1))
      {
        min1--;
        max1++;
      }

      MinYValue = min;
      MaxYValue = max;

      MinXValue = min1;
      MaxXValue = max1;
    }

    public OverviewChartViewModel()
    {
    }
  }
}
