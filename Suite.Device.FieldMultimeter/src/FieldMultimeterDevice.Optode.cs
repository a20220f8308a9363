using TelvaLio.Services.Daq;

namespace Suite.Device.FieldMultimeter
{
	public partial class FieldMultimeterDevice
	{
		/// <summary>
		/// The oxygen channel of a field optode, converted and calibrated through the FOM service.
		/// </summary>
		partial void CreateOptodeSensor(Daq daq, int channelNumber, ref FieldMultimeterSensor sensor)
		{
			sensor = new FieldOptodeSensor(channelNumber, FieldMultimeterContants.FieldMultimeterLimit, _fomService, daq);
		}
	}
}
