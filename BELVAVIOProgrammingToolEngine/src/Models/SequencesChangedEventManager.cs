/*
 * Lets the ProjectEventManager base class follow a project's SequencesChanged event by subscribing
 * the base's OnEvent handler.
 */
namespace SequenceTool.Models
{
    public class SequencesChangedEventManager : ProjectEventManager<SequencesChangedEventManager>
    {
        protected override void Subscribe(IProjectModel project)
        {
            project.SequencesChanged += OnEvent;
        }
    }
}
