using SequenceTool.Controls;

namespace SequenceTool.Services.TelvaLio.Clock
{
   /// <summary>
   /// The clock service's reports, as message boxes.
   /// </summary>
   internal class DialogService : IDialogService
   {
      public void ReportServiceError()
      {
         CommonDialogs.ShowError("The target's clock could not be read or set.");
      }
   }
}
