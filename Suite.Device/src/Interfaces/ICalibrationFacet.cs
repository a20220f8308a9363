namespace Suite.Device.Interfaces
{
	/// <summary>
	/// What ISensor.CreateCalibrationFacet returns; callers cast it to the facet of the sensor's
	/// calibration type (ITwoPointCalibrationFacet).
	/// </summary>
	public interface ICalibrationFacet
	{
	}
}
