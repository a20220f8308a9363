/*
 * Step 13 runs embedded script 13, and its override adds nothing.
 */
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class Package13 : FilePackage
	{
		public Package13() : base(13)
		{
				
		}
		protected override void DoUpdate()
		{
			base.DoUpdate();
		}
	}
}
