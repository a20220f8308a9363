namespace SequenceTool.Models
{
    public class SequenceAddedEventManager : ProjectEventManager<SequenceAddedEventManager>
    {
        protected override void Subscribe(IProjectModel project)
        {
            project.SequenceAdded += OnEvent;
        }

        protected override void Unsubscribe(IProjectModel project)
        {
            project.SequenceAdded -= OnEvent;
        }
    }
}
