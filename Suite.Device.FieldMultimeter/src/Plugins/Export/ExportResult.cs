/*
 * Holds an export outcome: the parameterless constructor marks success with an empty message, and
 * the other constructor marks failure with a message.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
	internal class ExportResult
	{
		internal ExportResult()
		{
			this.IsSuccess = true;
			this.ErrorMessage = string.Empty;
		}

		internal ExportResult(string errorMessage)
		{
			this.IsSuccess = false;
			this.ErrorMessage = errorMessage;
		}

		public bool IsSuccess { get; private set; }
		public string ErrorMessage { get; private set; }

	}
}
