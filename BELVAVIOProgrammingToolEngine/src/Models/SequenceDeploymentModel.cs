/*
 * Declares an empty sequence deployment model with only a parameterless constructor.
 */
namespace SequenceTool.Models
{
    class SequenceDeploymentModel
    {
        #region Constructors

        public SequenceDeploymentModel()
        {
        }

        #endregion
    }
}
