/*
 * Entity in CommonDBEntities.FieldDevices holding an Id and an Ip string.
 */
namespace Suite.ServiceAgent
{
    public class FieldDevice
    {
        public long Id { get; set; }
        public string Ip { get; set; }
    }
}
