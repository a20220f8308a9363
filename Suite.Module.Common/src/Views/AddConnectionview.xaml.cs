/*
 * When the window initializes with an AddConnectionViewModel as its data context, it hands that
 * model the embedded IP address control; any other context leaves the model unlinked.
 */
using System;
using Suite.Module.Common.ViewModels;
using Telerik.Windows.Controls;

namespace Suite.Module.Common.Views
{
    public partial class AddConnectionview : RadWindow
    {
        public AddConnectionview()
        {
            InitializeComponent();
        }

        private void AddConnectionView_OnInitialized(object sender, EventArgs e)
        {
            var context = DataContext as AddConnectionViewModel;

            if (context != null)
            {
                context.IpAddressContext = IpAddressView;
            }
        }
    }
}
