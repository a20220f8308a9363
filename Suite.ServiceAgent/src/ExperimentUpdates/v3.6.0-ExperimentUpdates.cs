/*
 * Step 11 only runs embedded script 11 through FilePackage.
 */
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package11 : FilePackage
	{
		public Package11() : base(11)
		{
				
		}
	}
}
