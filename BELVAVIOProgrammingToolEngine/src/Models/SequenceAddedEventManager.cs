/*
 * Lets the ProjectEventManager base class follow a project's SequenceAdded event by subscribing
 * the base's OnEvent handler.
 */
namespace SequenceTool.Models
{
    public class SequenceAddedEventManager : ProjectEventManager<SequenceAddedEventManager>
    {
        protected override void Subscribe(IProjectModel project)
        {
            project.SequenceAdded += OnEvent;
        }
    }
}
