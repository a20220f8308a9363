namespace Suite.Module.Common.Views
{
    /// <summary>
    /// The comment entry of CommentViewModel, hosted in the comment windows of the experiment modules.
    /// </summary>
    public partial class CommentView
    {
        public CommentView()
        {
            InitializeComponent();
        }
    }
}
