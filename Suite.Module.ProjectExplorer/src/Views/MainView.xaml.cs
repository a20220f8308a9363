using System.Windows.Controls;
using System.Windows.Input;
using Suite.Infrastructure.Messages;
using Suite.Module.ProjectExplorer.Models;
using Suite.Module.ProjectExplorer.ViewModels;

namespace Suite.Module.ProjectExplorer.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A double-clicked item that can be opened asks the application for a pane of its own,
        /// named by the item's type and database id.
        /// </summary>
        private void ProjectTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = projectTree.SelectedItem as ProjectItem;
            if (item == null || !item.CanOpenContent) return;

            ((ProjectExplorerViewModel)DataContext).SendMessage(new MsgOpenPane
            {
                Name = item.Type.ToString(),
                Header = item.Name,
                Content = item.Content,
                ContentId = item.ContentId
            });
        }
    }
}
