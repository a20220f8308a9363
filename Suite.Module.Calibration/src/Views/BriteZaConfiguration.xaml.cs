/*
 * Code-behind for the BriteZa configuration view: it sets number formatting on the concentration
 * control and handles preview text input.
 */
namespace Suite.Module.Calibration.Views
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for BriteZaConfiguration.xaml
    /// </summary>
    public partial class BriteZaConfiguration : UserControl
    {
        public BriteZaConfiguration()
        {
            this.InitializeComponent();

            // A new NumberFormatInfo starts culture-invariant, and the empty group separator shows
            // 1234.5 instead of 1,234.5.
            concentrationNum.NumberFormatInfo = new NumberFormatInfo();
            concentrationNum.NumberFormatInfo.NumberGroupSeparator = "";
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Every text input event is marked handled, so typed characters never reach the
            // element this handler is attached to.
            e.Handled = true;
            
        }
    }
}
