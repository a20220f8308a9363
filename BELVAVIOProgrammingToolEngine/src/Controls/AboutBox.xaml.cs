using System.Windows;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The product's name and the engine's version, over the window that shows it.
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            versionText.Text = "Version " + typeof(AboutBox).Assembly.GetName().Version;
        }
    }
}
