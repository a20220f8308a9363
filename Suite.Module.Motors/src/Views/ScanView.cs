/*
 * Code-behind for the motor scan grid: it blocks row deletion, starts the identification LED of
 * the selected motor row when the selection changes or the grid is clicked, and fills the row
 * context menu with that row's channel plugins.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Suite.Module.Motors.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Suite.Module.Motors.Views
{
    /// <summary>
    /// Interaction logic for ScanView.xaml
    /// </summary>
    public partial class ScanView
    {
        public ScanView()
        {
            InitializeComponent();
        }

        void GridViewDataControl_OnDeleting(object sender, GridViewDeletingEventArgs e)
        {
            // Every delete request from the grid is cancelled, so rows cannot be removed from
            // here.
            e.Cancel = true;
        }

        private void RadGridView_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var source = (RadGridView) e.Source;
            var selected = (MotorViewModel) source.SelectedItem;
            if (selected == null) return;

            selected.StartIdentificationLED();
        }

        private void RadGridView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var source = (RadGridView)e.Source;
            var selected = (MotorViewModel)source.SelectedItem;
            if (selected == null) return;

            selected.StartIdentificationLED();
        }
        private void motorInstrumentsGridMenu_Opened(object sender, RoutedEventArgs e)
        {
            // When opened over a row, the menu lists that row's plugins; opened elsewhere, it
            // keeps its previous items.
            var row = motorInstrumentsGridMenu.GetClickedElement<GridViewRow>();

            if (row != null)
            {
                var newItem = row.Item as MotorViewModel;
                // Rows are expected to be MotorViewModel items.
                Trace.Assert(newItem != null);

                var channelPlugins = newItem.ChannelPlugins;

                this.motorInstrumentsGridMenu.ItemsSource = channelPlugins;
            }

            
        }


    }
}
