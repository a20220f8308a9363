/*
 * Picks the axis-editing data template for motor items whose IsAxisConfigurable flag is set, and
 * the other template for the rest.
 */
using System.Windows;
using System.Windows.Controls;
using Suite.Module.Motors.ViewModels;

namespace Suite.Module.Motors.Selectors
{
    class MotorAxisTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WithoutAxisEditingTemplate { get; set; }
        public DataTemplate WithAxisEditingTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items must be MotorViewModel instances for the flag to be read.
            if ((item as MotorViewModel).IsAxisConfigurable)
            {
                return WithAxisEditingTemplate;
            }
            return WithoutAxisEditingTemplate;
        }
    }
}
