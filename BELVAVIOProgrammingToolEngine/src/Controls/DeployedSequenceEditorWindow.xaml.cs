/*
 * Code-behind for the deployed sequence editor window; it only loads its markup.
 */
using System.Windows;

namespace SequenceTool.Controls
{
    public partial class DeployedSequenceEditorWindow : Window
    {
        public DeployedSequenceEditorWindow()
        {
            InitializeComponent();
        }
    }
}
