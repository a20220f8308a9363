/*
 * When initialized with a MenuViewModel as its data context, this view passes the model its status
 * bar so the model can reach it directly.
 */
using Suite.Module.Common.ViewModels;

namespace Suite.Module.Common.Views
{
    public partial class MenuView
    {
        public MenuView()
        {
            InitializeComponent();
        }

        private void MenuView_OnInitialized(object sender, System.EventArgs e)
        {
            var model = this.DataContext as MenuViewModel;
            if (model != null)
            {
                model.StatusBar = this.statusBar; 
            }
        }
    }
}
