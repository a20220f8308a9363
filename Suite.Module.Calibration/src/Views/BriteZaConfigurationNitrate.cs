/*
 * Code-behind for a user control that loads its markup and has one handler, which swallows every
 * typed character before the target element receives it.
 */
#pragma warning disable 1591

namespace Suite.Module.Calibration.Views {
    
    
    /// <summary>
    /// Interaction logic for BriteZaConfigurationNitrate.xaml
    /// </summary>
    public partial class BriteZaConfigurationNitrate : System.Windows.Controls.UserControl {
        
        public BriteZaConfigurationNitrate() {
            this.InitializeComponent();
        }
        
        private void UIElement_OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            // Marking the preview event handled stops the typed text from reaching the element
            // this handler is attached to, so it cannot be changed by typing.
            e.Handled = true;
        }
    }
}

#pragma warning restore 1591
