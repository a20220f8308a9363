using System.Windows;
using SequenceTool.Statements;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Asks which of a statement's free out pins (the DataContext) a new connection leaves from.
    /// </summary>
    public partial class PinSelectionWindow : Window
    {
        public PinSelectionWindow()
        {
            InitializeComponent();
        }

        public OutPin SelectedPin
        {
            get { return pinList.SelectedItem as OutPin; }
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (SelectedPin != null)
                DialogResult = true;
        }
    }
}
