/*
 * Detects paired zero and measurement phases in a raw STOX signal and reduces them to summary
 * statistics for binding and export. RawData must be set before FindMeasurements runs.
 * FindMeasurements walks the raw points once and uses the ValueY2 channel to spot level changes.
 * It copies ValueY samples into each Measurement's Zero and Measure series and fills
 * CalculatedData and Measurements. CalculateMean then turns Measurements into the summary
 * properties, which raise PropertyChanged and are read back rounded to three decimals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SciChart.Charting.Model.DataSeries;
using Suite.Infrastructure;
using Suite.Module.DataLogger.Interfaces;

namespace Suite.Module.DataLogger.Models
{
	public class StoxResultModel : IResultModel, System.ComponentModel.INotifyPropertyChanged
	{
		double       _zeroMean;
		double       _zeroStdDeviation;
		double       _measureMean;
		double       _measureStdDeviation;
		double       _deltaMean;
		double       _deltaStdDeviation;
		List<ChartObject> _data;
		List<ChartObject> _calcData;
		List<Measurement> _measurements;
		DateTime          _start;
		long              _count;

		void RaisePropertyChanged(string property)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
		}

		/// <summary>
		/// Resets the summary statistics and Count and notifies bindings. RawData, CalculatedData
		/// and Measurements keep their contents.
		/// </summary>
		public void Clear()
		{
			_zeroMean            = 0;
			_zeroStdDeviation    = 0;
			ZeroMean             = 0;
			ZeroStdDev           = 0;
			MeasurementMean      = 0;
			DeltaMean            = 0;
			DeltaStdDev          = 0;
			MeasurementStdDev    = 0;
			Count                = 0;
		}

		public double ZeroMean
		{
			// Only the getter rounds, so 1.23456 is stored unchanged and read as 1.235; every
			// statistic below works the same way.
			get => Math.Round(_zeroMean, 3);
			set
			{
				_zeroMean = value;
				RaisePropertyChanged("ZeroMean");
			}
		}

		public double ZeroStdDev
		{
			get => Math.Round(_zeroStdDeviation, 3);
			set
			{
				_zeroStdDeviation = value;
				RaisePropertyChanged("ZeroStdDev");
			}
		}

		public double MeasurementMean
		{
			get => Math.Round(_measureMean, 3);
			set
			{
				_measureMean = value;
				RaisePropertyChanged("MeasurementMean");
			}
		}

		public double MeasurementStdDev
		{
			get => Math.Round(_measureStdDeviation, 3);
			set
			{
				_measureStdDeviation = value;
				RaisePropertyChanged("MeasurementStdDev");
			}
		}

		public double DeltaMean
		{
			get => Math.Round(_deltaMean, 3);
			set
			{
				_deltaMean = value;
				RaisePropertyChanged("DeltaMean");
			}
		}

		public double DeltaStdDev
		{
			get => Math.Round(_deltaStdDeviation, 3);
			set
			{
				_deltaStdDeviation = value;
				RaisePropertyChanged("DeltaStdDev");
			}
		}

		public List<ChartObject> RawData
		{
			get => _data;
			set => _data = value;
		}

		/// <summary>
		/// Replacing the list notifies every statistic and Count so bound views refresh, but
		/// nothing is recomputed until CalculateMean runs.
		/// </summary>
		public List<Measurement> Measurements
		{
			get => _measurements;
			set
			{
				_measurements = value;
				RaisePropertyChanged("ZeroMean");
				RaisePropertyChanged("ZeroStdDev");
				RaisePropertyChanged("DeltaMean");
				RaisePropertyChanged("DeltaStdDev");
				RaisePropertyChanged("Count");
				RaisePropertyChanged("MeasurementMean");
				RaisePropertyChanged("MeasurementStdDev");
			}
		}

		public DateTime Start
		{
			get => _start;
			set => _start = value;
		}

		public long Count
		{
			get => _count;
			set
			{
				_count = value;
				RaisePropertyChanged("Count");
			}
		}

		public List<ChartObject> CalculatedData { get => _calcData; set => _calcData = value; }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public StoxResultModel()
		{
			ZeroMean            = 0;
			ZeroStdDev          = 0;
			MeasurementMean     = 0;
			MeasurementStdDev   = 0;
			DeltaMean           = 0;
			DeltaStdDev         = 0;
			Measurements        = new List<Measurement>();
		}


		/// <summary>
		/// The zero and measurement windows supply only point counts, size and sizeOfMeasurements,
		/// which set how many samples each detected phase holds. k tracks the index of p in RawData
		/// so that neighbouring samples can be compared.
		/// </summary>
		public void FindMeasurements(DateTime Start, DateTime ZeroStart, DateTime ZeroEnd, DateTime MeasureStart, DateTime MeasureEnd, DateTime End)
		{
			CalculatedData = new List<ChartObject>();
			this.Start = Start;
			var ListOfZeroPoints = RawData.Where(d => d.Category >= ZeroStart && d.Category <= ZeroEnd).ToList();
			var size = ListOfZeroPoints.Count;
			int sizeOfMeasurements = RawData.Where(d => d.Category >= MeasureStart && d.Category <= MeasureEnd).ToList().Count;

			// The first sampling window spans twice the gap from ZeroEnd to MeasureEnd: with
			// ZeroEnd at 10 s and MeasureEnd at 40 s, it runs from Start to Start + 60 s.
			var Offset      = TimeSpan.FromTicks((MeasureEnd.Ticks - ZeroEnd.Ticks) * 2);
			bool PositiveDifference;

			// A mean ValueY2 of at least 50 over the zero points means the zero level is high, so
			// a measurement shows as a drop; below 50 it shows as a rise. An empty zero window
			// makes Average throw.
			if ((ListOfZeroPoints.Select(a => a.ValueY2).ToList().Average()) >= 50)
			{
				PositiveDifference = false;
			}
			else
			{
				PositiveDifference = true;
			}

			DateTime SamplingWindowStart    = Start;
			DateTime SamplingWindowEnd      = Start + Offset;

			DateTime SeachWindowStart   = Start;
			DateTime SearchWindowEnd    = SamplingWindowEnd;
			int k                       = 0;
			// Most comparisons below count a change only when one sample exceeds another by more
			// than 5%.
			double tolerance            = 1.05;

			Measurement measure = new Measurement();
			Measurements        = new List<Measurement>();
			foreach (var p in RawData)
			{
				// Points before Start discard any partly built measurement, and points after End
				// stop the scan.
				if (p.Category < Start)
				{
					measure = new Measurement();
				}
				else if (p.Category > End)
				{
					break;
				}
				else if (p.Category >= SamplingWindowStart && p.Category <= SamplingWindowEnd && measure.Zero.XValues.Count == 0 
					&& RawData.Count > k + size)
				{
					// Zero search runs only while the current measurement has no zero samples and
					// a sample size points ahead exists. It tests for a level change at the end of
					// a size-long window starting at k: a fall if PositiveDifference is false, a
					// rise of more than 5% if it is true.
					CalculatedData.Add(p);
					if (((RawData[k + size - 1].ValueY2 < RawData[k + size - 2].ValueY2
						|| RawData[k + size].ValueY2 < RawData[k].ValueY2)
						&& !PositiveDifference)
						|| ((RawData[(k + size - 1)].ValueY2 > RawData[(k + size - 2)].ValueY2 * tolerance
						|| RawData[k + size].ValueY2 > RawData[k].ValueY2 * tolerance)
						&& PositiveDifference))
					{
						// Scans forward from k for the first jump of more than 5% in the detection
						// direction, decrementing once per step before it. Example: size 10 and a
						// jump between k+3 and k+4 stop the loop at n = 3 with beginningOfMeasure
						// 7. The copy below then takes indices k-6 to k+3, the ten samples ending
						// just before the jump.
						int beginningOfMeasure = size;
						for (int n = 0; n <= size + 1 && k + n + 1 < RawData.Count; n++)
						{
							if (RawData[(k + n + 1)].ValueY2 * tolerance < RawData[(k + n)].ValueY2 && !PositiveDifference)
							{
								break;
							}
							else if (RawData[(k + n + 1)].ValueY2 > RawData[(k + n)].ValueY2 * tolerance && PositiveDifference)
							{
								break;
							}
							beginningOfMeasure--;
						}

						//This is used as a fail safe just incase something wired happens like zero
						//measurements are never filled
						measure.Zero = new Measurement().Zero;
						// Negative indices are clamped to 0, so a window reaching before the list
						// repeats RawData[0].
						for (int i = 1; i <= size; i++)
						{
							int j = (k + i - beginningOfMeasure) < 0 ? 0 : (k + i - beginningOfMeasure);
							measure.Zero.Append(RawData[j].Category, RawData[j].ValueY.Value);
						}
						if (RawData.Count > k)
						{
							// The sampling window shrinks to the zero samples just taken, and the
							// measurement search starts 500 ms after the last of them.
							SamplingWindowStart = measure.Zero.XValues[0];
							SamplingWindowEnd   = measure.Zero.XValues.Last();
							SeachWindowStart    = SamplingWindowEnd + TimeSpan.FromMilliseconds(500);
						}
					}
				}
				else if (p.Category >= SeachWindowStart && p.Category < SearchWindowEnd 
					&& RawData.Count > k + sizeOfMeasurements)
				{
					// Measurement search mirrors the zero test but looks for the opposite
					// direction, comparing samples sizeOfMeasurements apart.
					CalculatedData.Add(p);
					if (((RawData[k + sizeOfMeasurements - 3].ValueY2 * tolerance < RawData[k + sizeOfMeasurements - 2].ValueY2 
							|| RawData[k + sizeOfMeasurements].ValueY2 > RawData[k].ValueY2 * tolerance)
						&& !PositiveDifference)
						|| ((RawData[(k + sizeOfMeasurements - 3)].ValueY2 > RawData[(k + sizeOfMeasurements - 2)].ValueY2 * tolerance
						    || RawData[k + sizeOfMeasurements].ValueY2 * tolerance < RawData[k].ValueY2)
						&& PositiveDifference))
					{
						// A fresh series replaces any earlier attempt, so a repeated detection
						// does not append to old samples.
						measure.Measure = new XyDataSeries<DateTime, double>();

						// Uses the same backward offset as the zero phase, but stops at the first
						// jump back toward the zero level, so the copied window ends just before
						// the signal returns.
						int beginningOfMeasure = sizeOfMeasurements;
						for (int n = 0; n <= sizeOfMeasurements + 1 && k + n + 1 < RawData.Count; n++)
						{
							if (RawData[(k + n + 1)].ValueY2 > RawData[(k + n)].ValueY2 * tolerance && !PositiveDifference)
							{
								break;
							}
							else if (RawData[(k + n + 1)].ValueY2 * tolerance < RawData[(k + n)].ValueY2 && PositiveDifference)
							{
								break;
							}
							beginningOfMeasure--;
						}

						for (int i = 1; i <= sizeOfMeasurements; i++)
						{
							int j = (k + i - beginningOfMeasure) < 0 ? 0 : (k + i - beginningOfMeasure);
							measure.Measure.Append(RawData[j].Category, RawData[j].ValueY.Value);
						}

						// Start is the first zero sample and Stop the last measurement sample, so
						// a measurement's span covers both phases.
						measure.Start   = measure.Zero.XValues[0];
						measure.Stop    = measure.Measure.XValues.Last();

						// When the measurement follows its zero, the next zero search starts 50 ms
						// after Stop and may run to the last raw point. The search window
						// collapses onto that last point, which turns the measurement branch off
						// until a new zero is found.
						if (RawData.Count > k + size
							&& (DateTime)measure.Measure.XMin >= (DateTime)measure.Zero.XMax
							&& measure.Zero.Count > 0)
						{
							SamplingWindowStart = measure.Stop + TimeSpan.FromMilliseconds(50);
							SamplingWindowEnd   = RawData.Last().Category;
							SeachWindowStart    = RawData.Last().Category;
							SearchWindowEnd     = RawData.Last().Category;
						}
						
						// Only complete pairs are kept. Otherwise measure keeps its zero samples
						// and the search goes on.
						if (measure.Zero.XValues.Count > 0 &&  measure.Measure.XValues.Count > 0)
						{
							Measurements.Add(measure);
							measure = new Measurement();						}
					}
				}
				else
				{
					// Every point from Start through End lands in CalculatedData, whichever branch
					// handles it.
					CalculatedData.Add(p);
				}
				k++;
			}
			Count = Measurements.Count;
		}

		/// <summary>
		/// Averages the per-measurement means and combines the per-measurement standard deviations
		/// as a root mean square: deviations 0.3 and 0.4 give sqrt((0.09 + 0.16) / 2) ≈ 0.354. With
		/// no measurements, every result is NaN because the double sums are divided by zero.
		/// </summary>
		public void CalculateMean()
		{
			XyDataSeries<DateTime, double> MaxMeasurement = new XyDataSeries<DateTime, double>();

			double zeroCounter              = 0, 
			       measurementCounter       = 0, 
			       zeroStdDeviation         = 0, 
			       measurementStdDeviation  = 0, 
			       zeroStdDevCounter        = 0, 
			       measurementStdDevCounter = 0;

			foreach (var m in Measurements)
			{

				zeroCounter             += m.ZeroMean3D;
				measurementCounter      += m.MeasurementMean3D;
				zeroStdDeviation        += Math.Pow(m.ZeroStdDev3D, 2);
				measurementStdDeviation += Math.Pow(m.MeasurementStdDev3D, 2);
				zeroStdDevCounter       += Math.Pow(m.ZeroMean3D, 2);
				measurementStdDevCounter+= Math.Pow(m.MeasurementMean3D, 2);


				if ((double)m.Measure.YMax > (double)MaxMeasurement.YMax)
				{
					MaxMeasurement = m.Measure;
				}
			}

			ZeroMean            = (zeroCounter / Measurements.Count);
			MeasurementMean     = (measurementCounter / Measurements.Count);
			ZeroStdDev          = Math.Sqrt(zeroStdDeviation / Measurements.Count);
			MeasurementStdDev   = Math.Sqrt(measurementStdDeviation / Measurements.Count);
			// Both deltas read the getters, so they are built from the rounded values. The delta
			// deviation adds the two deviations in quadrature: 0.3 and 0.4 give 0.5.
			DeltaMean           = MeasurementMean - ZeroMean;
			DeltaStdDev         = Math.Sqrt(Math.Pow(ZeroStdDev, 2) + Math.Pow(MeasurementStdDev, 2));
		}
	}
}
