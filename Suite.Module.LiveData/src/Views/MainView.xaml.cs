/*
 * Shows the live-data main view; its initialization handler starts the LiveDataViewModel found in
 * DataContext.
 */
using Suite.Module.LiveData.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace Suite.Module.LiveData.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void MainView_OnInitialized(object sender, System.EventArgs e)
        {
            // Only a LiveDataViewModel that is already the DataContext at this point is started; a
            // null or any other context starts nothing.
            if (this.DataContext is LiveDataViewModel viewModel)
            {
                viewModel.Start();
            }
        }
    }
}
