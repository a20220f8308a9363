/*
 * Makes a right click on a project tree item select that item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Interaction logic for ProjectTreeControl.xaml
    /// </summary>
    public partial class ProjectTreeControl : UserControl
    {
        public ProjectTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets IsSelected on the item's ProjectTreeItemViewModel rather than on the TreeViewItem.
        /// Marking the event handled stops ancestor TreeViewItems from handling the same click, so
        /// only the innermost item is selected.
        /// </summary>
        private void OnItemRightClick(object sender, MouseEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                ProjectTreeItemViewModel viewModel = item.DataContext as ProjectTreeItemViewModel;
                System.Diagnostics.Trace.Assert(viewModel != null);
                viewModel.IsSelected = true;
                e.Handled = true;
            }
        }
    }
}
