namespace SequenceTool.ViewModels
{
    /// <summary>
    /// The document that edits (or follows) one sequence; it is named like the sequence.
    /// </summary>
    public class SequenceDocumentViewModel : DocumentViewModel
    {
        public SequenceDocumentViewModel(SequenceViewModel viewModel)
            : base(viewModel.Project)
        {
            ViewModel = viewModel;
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Name")
                    OnPropertyChanged("Name");
            };
        }

        public SequenceViewModel ViewModel { get; private set; }

        public override string Name
        {
            get { return ViewModel.Name; }
        }
    }
}
