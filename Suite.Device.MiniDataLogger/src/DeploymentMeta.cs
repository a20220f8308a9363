/*
 * Holds a deployment's creation time; the parameterless constructor leaves it at
 * DateTime.MinValue.
 */
namespace Suite.Device.MiniDataLogger
{
    public class DeploymentMeta
    {
        public DeploymentMeta()
        {
        }

        public DeploymentMeta(System.DateTime createdDate)
        {
            CreatedDate = createdDate;
        }

        public System.DateTime CreatedDate { get; private set; }
    }
}
