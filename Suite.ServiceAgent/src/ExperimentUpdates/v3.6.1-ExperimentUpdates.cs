/*
 * Step 9 only runs embedded script 9 through FilePackage.
 */
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package9 : FilePackage
	{
		public Package9() : base(9)
		{
				
		}
	}
}
