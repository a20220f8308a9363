/*
 * Code-behind that only loads this user control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Suite.Module.Sensors.Views
{
    public partial class MultiAllSelectView : UserControl
    {
        public MultiAllSelectView()
        {
            InitializeComponent();
        }
    }
}
