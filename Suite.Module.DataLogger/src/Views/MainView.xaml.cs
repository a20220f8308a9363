/*
 * Builds the WPF control from its XAML, then sets samplingInterval's number format.
 */
using System.Windows.Controls;

namespace Suite.Module.DataLogger.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            // A fresh NumberFormatInfo ignores the current culture, and the empty group separator
            // drops thousands grouping.
            this.samplingInterval.NumberFormatInfo = new System.Globalization.NumberFormatInfo();
            this.samplingInterval.NumberFormatInfo.NumberGroupSeparator = "";
        }
    }
}
