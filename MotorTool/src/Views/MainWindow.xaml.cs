using System;
using System.Windows;
using GalaSoft.MvvmLight;

namespace MotorTool.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The motors are disconnected when the tool closes.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            ((ViewModelBase)DataContext).Cleanup();
        }
    }
}
