/*
 * Builds the description window with keyboard focus placed in its description text box.
 */
using Telerik.Windows.Controls;

namespace Suite.Module.Common.Views
{
    public partial class DescriptionView : RadWindow
    {
        public DescriptionView()
        {
            InitializeComponent();
            System.Windows.Input.FocusManager.SetFocusedElement(this, descriptionTextBox);
        }
    }
}
