namespace TelvaLio.OptodeSupport
{
	public static class SensorCodeValidate
	{
		/// <summary>
		/// A sensor code names the optode's sensor; 0 stands for "not applicable" and a negative
		/// code for none given, so only positive codes are valid.
		/// </summary>
		public static bool IsValidSensorCode(int code)
		{
			return code > 0;
		}
	}
}
