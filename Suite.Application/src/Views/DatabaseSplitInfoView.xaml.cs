namespace Suite.Application.Views
{
    /// <summary>
    /// Asks for the folder that the split of the old database writes its experiment files to.
    /// </summary>
    public partial class DatabaseSplitInfoView
    {
        public DatabaseSplitInfoView()
        {
            InitializeComponent();
        }
    }
}
