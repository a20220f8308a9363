using System;

namespace TelvaLio.OptodeSupport
{
	/// <summary>
	/// Two-point calibration of an optode: the phase angles (degrees) read at 0 % and at 100 % air
	/// saturation, with the temperatures (°C) of both points, the total pressure (mbar) and the
	/// relative humidity (%) of the air at the 100 % point. The compensation coefficients are kept
	/// as the sensor's memory stores them.
	/// </summary>
	public class Calibration : ICloneable
	{
		public double T0_;
		public double T100_;
		public double dphi0_;
		public double dphi100_;
		public int totalPressure_;
		public double relHumidity_;
		public int sensorCode_;

		public long comp_KSVT;
		public long comp_m_T;
		public long comp_Tau0;
		public long factor_f;
		public long factor_m;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
