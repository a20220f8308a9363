/*
 * Window listing deployed sequences, sorted newest first by their CreationTimestamp property.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SequenceTool.Controls
{
    public partial class DeployedSequencesManagementWindow : Window
    {
        public DeployedSequencesManagementWindow()
        {
            InitializeComponent();
            // Sorting the item view keeps later additions in order too.
            sequences.Items.SortDescriptions.Add(new SortDescription("CreationTimestamp", ListSortDirection.Descending));
        }
    }
}
