/*
 * Holds the shared title text "Remote User Interface" for this remote service.
 */
namespace SequenceTool.Services.TelvaLio.RemoteUserInterface
{
   internal class Constants
   {
      public static readonly string TITLE = "Remote User Interface";
   }
}
