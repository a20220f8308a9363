/*
 * Lets the ProjectEventManager base class follow a project's SequenceRenamed event by subscribing
 * the base's OnEvent handler.
 */
namespace SequenceTool.Models
{
    public class SequenceRenamedEventManager : ProjectEventManager<SequenceRenamedEventManager>
    {
        protected override void Subscribe(IProjectModel project)
        {
            project.SequenceRenamed += OnEvent;
        }
    }
}
