namespace Suite.Module.Calibration.Events
{
	public class EventHandlers
	{
		/// <summary>
		/// Raised with each calibration point that is added.
		/// </summary>
		public delegate void PointAddedEventHandler(object sender, PointEventArgs eventArgs);

		/// <summary>
		/// Raised with each nitrate calibration point that is added.
		/// </summary>
		public delegate void NitratePointAddedEventHandler(object sender, NitratePointEventArgs eventArgs);
	}

}
