/*
 * Shows the import task view model in a window and scrolls the message grid to its last row
 * whenever the grid's items change.
 */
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
            // Brings the newest message into view.
            var items = grid.Items.Count;
            // When a change leaves the grid empty, as a clear would, there is no last row, so
            // nothing is scrolled.
            if (items > 0)
            {
                grid.ScrollIntoView(grid.Items[items - 1]);
            }
        }
    }
}
