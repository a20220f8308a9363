/*
 * Code-behind that only loads this control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Suite.Module.Sensors.Views
{
    public partial class MultiSelectView : UserControl
    {
        public MultiSelectView()
        {
            InitializeComponent();
        }
    }
}
