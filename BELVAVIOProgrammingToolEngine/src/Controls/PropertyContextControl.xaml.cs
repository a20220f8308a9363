using System.Windows.Controls;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Interaction logic for PropertyContextControl.xaml
    /// </summary>
    public partial class PropertyContextControl : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the control has no logic of its own.
        /// </summary>
        public PropertyContextControl()
        {
            InitializeComponent();
        }
    }
}
