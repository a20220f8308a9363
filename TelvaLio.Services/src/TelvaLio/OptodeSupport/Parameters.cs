namespace TelvaLio.OptodeSupport
{
	/// <summary>
	/// Constants of an optode's sensor chemistry in the two-site quenching model: a share f of the
	/// luminophore is quenched with the Stern-Volmer constant K, the rest with m * K.
	/// </summary>
	public class Parameters
	{
		/// <summary>Share of the luminophore at the first quenching site.</summary>
		public double f;

		/// <summary>Ratio m of the second site's quenching constant to the first at 20 °C.</summary>
		public double m20;

		/// <summary>Change of m per kelvin.</summary>
		public double mt;

		/// <summary>Relative change per kelvin of the unquenched phase's tangent (the lifetime tau0).</summary>
		public double tt;

		/// <summary>Relative change per kelvin of the quenching constant K.</summary>
		public double kt;
	}
}
