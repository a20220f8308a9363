/*
 * Code-behind for a window that only loads its markup-defined content.
 */
using System.Windows;

namespace SequenceTool.Controls
{
    public partial class BugReportWindow : Window
    {
        public BugReportWindow()
        {
            InitializeComponent();
        }
    }
}
