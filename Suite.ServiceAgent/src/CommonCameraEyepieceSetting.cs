/*
 * Entity row in CommonDBEntities holding one eyepiece value as a double.
 */
namespace Suite.ServiceAgent
{
    public class CommonCameraEyepieceSetting
    {
        public long Id { get; set; }
        public double Eyepiece { get; set; }

    }
}
