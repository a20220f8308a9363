/*
 * Handler signature taking a sender and FollowStepUpdatedEventArgs.
 */
namespace SequenceTool.Models
{
    public delegate void FollowStepUpdatedHandler(object sender, FollowStepUpdatedEventArgs eventArgs);
}
