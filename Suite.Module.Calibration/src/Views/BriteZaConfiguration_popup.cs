/*
 * Code-behind for a user control that loads its markup and blocks typed text through one preview
 * handler.
 */
#pragma warning disable 1591

namespace Suite.Module.Calibration.Views {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    
    /// <summary>
    /// Interaction logic for BriteZaConfiguration_popup.xaml
    /// </summary>
    public partial class BriteZaConfiguration_popup : System.Windows.Controls.UserControl {
        
        public BriteZaConfiguration_popup() {
            this.InitializeComponent();
        }
        
        private void UIElement_OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            // Setting Handled in the tunnelling preview event means the text input never reaches
            // the element, so every character typed into it is discarded.
            e.Handled = true;
        }
    }
}

#pragma warning restore 1591
