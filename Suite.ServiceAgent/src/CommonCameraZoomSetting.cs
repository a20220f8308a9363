/*
 * Entity row in CommonDBEntities holding one zoom value as a double.
 */
namespace Suite.ServiceAgent
{
    public class CommonCameraZoomSetting
    {
        public long Id { get; set; }
        public double Zoom { get; set; }
    }
}
