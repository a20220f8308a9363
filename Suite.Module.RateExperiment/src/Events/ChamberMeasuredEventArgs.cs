/*
 * Carries one chamber's measured chart series to subscribers through the chamber-measured handler
 * delegate.
 */
using Suite.Module.Common.ViewModels;

namespace Suite.Module.RateExperiment.Events
{
	public class ChamberMeasuredEventArgs
	{
		public SensorChartSeriesModel ChamberData { get; set; }
	}

	public class EventHandlers
	{
		public delegate void ChamberMeasuredEventHandler(object sender, ChamberMeasuredEventArgs eventArgs);
	}
}
