/*
 * Dialog window for editing configuration values in a DataGrid. It closes with a true result on OK
 * and puts the keyboard straight into the value editor when a templated cell enters edit mode.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    public partial class ConfigWindow : Window
    {
        public ConfigWindow()
        {
            InitializeComponent();
        }

        public DialogModel ViewModel
        {
            get
            {
                return DataContext as DialogModel;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        private void OnPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            FrameworkElement cellRoot = e.Column.GetCellContent(e.Row);

            if (e.Column is DataGridTemplateColumn)
            {
                ContentPresenter cellPresenter = (ContentPresenter)e.EditingElement;
                Trace.Assert(cellPresenter != null);

                // FindName resolves the name inside the template instance applied to this
                // presenter, so the selector must return the same template it produced for the
                // cell.
                DataTemplate cellTemplate = cellPresenter.ContentTemplateSelector.SelectTemplate(cellPresenter.DataContext, cellPresenter);
                FrameworkElement editingElement = (FrameworkElement)cellTemplate.FindName("editingElement", cellPresenter);

                if (editingElement != null)
                {
                    TextBox textBox = editingElement as TextBox;

                    if (textBox != null)
                    {
                        textBox.SelectAll();
                    }

                    editingElement.Focus();
                }
            }
        }
    }
}
