/*
 * Lets the ProjectEventManager base class follow a project's SequenceRemoved event by subscribing
 * the base's OnEvent handler.
 */
namespace SequenceTool.Models
{
    public class SequenceRemovedEventManager : ProjectEventManager<SequenceRemovedEventManager>
    {
        protected override void Subscribe(IProjectModel project)
        {
            project.SequenceRemoved += OnEvent;
        }
    }
}
