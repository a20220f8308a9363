/*
 * Step 7 only runs embedded script 7 through FilePackage.
 */
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package7 : FilePackage
	{
		public Package7() : base(7)
		{
				
		}
	}
}
