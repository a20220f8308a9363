/*
 * A Telerik dialog window that records which of three buttons closed it in Result, for the caller
 * to read once the window has closed.
 */
#pragma warning disable 1591

namespace Suite.Module.Calibration.Views {
    using System.Windows;
    
    
    public partial class DataPointsDialog : Telerik.Windows.Controls.RadWindow {
        public enum DialogResult {
            Keep,
            Clear,
            Cancel,
        }

        /// <summary>
        /// Cancel is the starting value, so a dialog closed without any of the three buttons
        /// reports Cancel.
        /// </summary>
        public DataPointsDialog.DialogResult Result { get; private set; } = DataPointsDialog.DialogResult.Cancel;
        
        public DataPointsDialog() {
            this.InitializeComponent();
        }
        
        private void OnKeep_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Result is set before Close so that it already holds the choice when the caller
            // resumes.
            this.Result = DialogResult.Keep;
            this.Close();
        }
        
        private void OnClear_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.Result = DialogResult.Clear;
            this.Close();
        }
        
        private void OnCancel_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.Result = DialogResult.Cancel;
            this.Close();
        }
    }
}

#pragma warning restore 1591
