/*
 * Passes 14 to the FilePackage base and adds no update steps of its own.
 */
namespace Suite.ServiceAgent.ExperimentUpdates
{
    class Package14 : FilePackage
    {
        public Package14() : base(14)
        { }

        protected override void DoUpdate()
        {
            base.DoUpdate();
        }
    }
}
