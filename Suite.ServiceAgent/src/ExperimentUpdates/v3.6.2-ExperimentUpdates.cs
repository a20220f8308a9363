/*
 * Step 8 only runs embedded script 8 through FilePackage.
 */
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package8 : FilePackage
	{
		public Package8() : base(8)
		{
				
		}
	}
}
