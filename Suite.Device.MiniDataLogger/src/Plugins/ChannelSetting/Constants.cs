/*
 * Display name and date-time format strings for the channel-settings plugin.
 */
namespace Suite.Device.MiniDataLogger.Plugins.ChannelSetting
{
	class Constants
	{
		public static readonly string TITLE = "Channel settings";
		public static readonly string DESCRIPTION = "Channel settings";

		public static readonly string DATE_DISPLAY_FORMAT = "dd-MM-yyyy";
		public static readonly string TIME_DISPLAY_FORMAT = "HH:mm:ss";
		/// <summary>
		/// Yields "dd-MM-yyyy HH:mm:ss"; keep it below its two parts, as static initializers run in
		/// order.
		/// </summary>
		public static readonly string DATETIME_DISPLAY_FORMAT = Constants.DATE_DISPLAY_FORMAT + " " + Constants.TIME_DISPLAY_FORMAT;
	}

}
