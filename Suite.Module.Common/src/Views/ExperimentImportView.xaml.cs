/*
 * On initialization, gives an ExperimentImportViewModel data context a reference to this window's
 * grid view; other contexts are left untouched.
 */
using System;
using Suite.Module.Common.ViewModels;
using Telerik.Windows.Controls;

namespace Suite.Module.Common.Views
{
    public partial class ExperimentImportView : RadWindow
    {
        public ExperimentImportView()
        {
            InitializeComponent();
        }

        private void ExperimentImportView_OnInitialized(object sender, EventArgs e)
        {
            var model = (DataContext as ExperimentImportViewModel);
            if (model != null)
            {
                model.Table = GridView;
            }
        }
    }
}
