/*
 * Entity in CommonDBEntities whose three long ids name the chosen zoom, adapter and eyepiece
 * setting rows, plus image export name and description text.
 */
namespace Suite.ServiceAgent
{
    public class CommonCameraSelectedSetting
    {
        public long Id { get; set; }
        public long ZoomSettingId { get; set; }
        public long AdapterSettingId { get; set; }
        public string ImageExportName { get; set; }
        public string ImageExportDescription { get; set; }
        public long EyepieceSettingId { get; set; }
    }
}
