/*
 * Holds the title the clock service's factory reports for the service.
 */
namespace SequenceTool.Services.TelvaLio.Clock
{
   internal class Constants
   {
      public static readonly string TITLE = "Clock";
   }
}
