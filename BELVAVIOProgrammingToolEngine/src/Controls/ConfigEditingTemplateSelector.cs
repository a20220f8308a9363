/*
 * Chooses a DataGrid cell's editing template: the enum template when the row's
 * ConfigNameValueBinding offers suggestions, and the plain string template otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    public class ConfigEditingTemplateSelector : DataTemplateSelector
    {
        public ConfigEditingTemplateSelector()
            : base()
        {
        }

        public DataTemplate EnumTemplate { get; set; }
        public DataTemplate StringTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Ignores item and reads the row from the enclosing DataGridCell; a container that is
            // not a ContentPresenter inside such a cell throws NullReferenceException.
            ContentPresenter presenter = container as ContentPresenter;
            DataGridCell cell = presenter.Parent as DataGridCell;
            ConfigNameValueBinding binding = cell.DataContext as ConfigNameValueBinding;

            if (binding.Suggestions == null)
            {
                return StringTemplate;
            }
            else
            {
                return EnumTemplate;
            }
        }
    }
}
