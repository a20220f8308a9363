namespace Suite.Device.FieldMultimeter.Plugins.Export
{
	/// <summary>
	/// Text for the export menu entry; title and description are the same.
	/// </summary>
	class Constants
	{
		// Menu item title
		public static readonly string TITLE = "Export EC data";

		// Menu item description
		public static readonly string DESCRIPTION = "Export EC data";
	}
}
