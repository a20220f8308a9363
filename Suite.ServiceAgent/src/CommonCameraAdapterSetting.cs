/*
 * Entity row in CommonDBEntities holding one adapter value as a double.
 */
namespace Suite.ServiceAgent
{
    public class CommonCameraAdapterSetting
    {
        public long Id { get; set; }
        public double Adapter { get; set; }
    }
}
