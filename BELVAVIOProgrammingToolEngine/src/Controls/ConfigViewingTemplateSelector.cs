/*
 * Chooses a DataGrid cell's display template by the same rule as the editing selector:
 * EnumTemplate when the row's ConfigNameValueBinding has Suggestions, StringTemplate otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    public class ConfigViewingTemplateSelector : DataTemplateSelector
    {
        public ConfigViewingTemplateSelector()
            : base()
        {
        }

        public DataTemplate EnumTemplate { get; set; }
        public DataTemplate StringTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter presenter = container as ContentPresenter;
            DataGridCell cell = presenter.Parent as DataGridCell;
            ConfigNameValueBinding binding = cell.DataContext as ConfigNameValueBinding;

            // Only null counts as no suggestions; an empty list still selects EnumTemplate. The
            // row comes from the parent DataGridCell, not from item.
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
