/*
 * Holds the shared title text "Deployment data" for this deployment service.
 */
namespace SequenceTool.Services.TelvaLio.Deployments
{
   internal class Constants
   {
      public static readonly string TITLE = "Deployment data";
   }
}
