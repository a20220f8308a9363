/*
 * Display name for the device-settings plugin; TITLE and DESCRIPTION hold the same text.
 */
namespace Suite.Device.MiniDataLogger.Plugins.DeviceSetting
{
	class Constants
	{
		public static readonly string TITLE = "Device settings";
		public static readonly string DESCRIPTION = "Device settings";
	}

}
