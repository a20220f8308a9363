/*
 * Holds the plugin's title and description, both the same text, and its display formats;
 * DATETIME_DISPLAY_FORMAT joins them as dd-MM-yyyy HH:mm:ss.
 */
namespace Suite.Device.QuavaRix.Plugins.ChannelSetting
{
    /// <summary>Constants used throughout this project</summary>
    internal class Constants
    {
        public static readonly string TITLE = "Channel settings";
        public static readonly string DESCRIPTION = "Channel settings";

        public static readonly string DATE_DISPLAY_FORMAT = "dd-MM-yyyy";
        public static readonly string TIME_DISPLAY_FORMAT = "HH:mm:ss";
        public static readonly string DATETIME_DISPLAY_FORMAT = DATE_DISPLAY_FORMAT + " " + TIME_DISPLAY_FORMAT;
    }
}
