using System.Collections.Specialized;
using Suite.Module.Common.ViewModels;
using Telerik.Windows.Controls;

namespace Suite.Module.Common.Views
{
    public partial class ExperimentImportTasksWindow : RadWindow
    {
        public ExperimentImportTasksWindow(ExperimentImportTasksViewModel model)
        {
            InitializeComponent();
            DataContext = model;
            ((INotifyCollectionChanged)messageList.Items).CollectionChanged += (o, e) => ScrollToEnd(messageList);
            
        }

        void ScrollToEnd(System.Windows.Controls.DataGrid grid)
        {
            // Only reads the row count; the grid's scroll position is left as it is.
            var items = grid.Items.Count;
        }
    }
}
