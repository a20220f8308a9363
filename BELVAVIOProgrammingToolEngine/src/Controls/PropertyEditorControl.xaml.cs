/*
 * Edits property values in a ComboBox named "valueBox" and pushes its text to the bound Property
 * only when a commit is triggered. A commit happens on Return, on loss of keyboard focus, or after
 * a context menu switches an ExpressionProperty between literal value and expression. Every commit
 * goes through CommitValue, and the menu handlers reach the Property behind the clicked item
 * through GetPropertyData.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SequenceTool.ViewModels;
using SequenceTool.Utils;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Interaction logic for PropertyEditorControl.xaml
    /// </summary>
    public partial class PropertyEditorControl : UserControl
    {
        public PropertyEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so IsReadOnly defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(PropertyEditorControl));

        /// <summary>
        /// The values can't be changed while it is set.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// After committing on Return, focus moves to the enclosing ListBoxItem, which takes it out
        /// of the value box.
        /// </summary>
        private void OnValueBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ComboBox textBox = e.Source as ComboBox;
                CommitValue(textBox);
                UIHelper.TryFindParent<ListBoxItem>(textBox).Focus();
            }
        }

        private void OnValueBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitValue(e.Source as ComboBox);
        }

        /// <summary>
        /// Pushes the current Text through its binding to the source; Text must be bound, because
        /// GetBindingExpression returns null otherwise.
        /// </summary>
        private void CommitValue(ComboBox textBox)
        {
            textBox.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
        }

        private void OnExpressionPropertyValueMenuItemClick(object sender, RoutedEventArgs e)
        {
            GetPropertyData<ExpressionProperty>(sender).IsExpressionValue = false;
            // The context menu's PlacementTarget is the Panel it opened on. That panel's
            // "valueBox" is committed again so its current text is sent under the new mode.
            ComboBox textBox = (UIHelper.TryFindParent<ContextMenu>(sender as FrameworkElement).PlacementTarget as Panel).FindName("valueBox") as ComboBox;
            CommitValue(textBox);
        }

        private void OnExpressionPropertyExpressionMenuItemClick(object sender, RoutedEventArgs e)
        {
            GetPropertyData<ExpressionProperty>(sender).IsExpressionValue = true;
            ComboBox textBox = (UIHelper.TryFindParent<ContextMenu>(sender as FrameworkElement).PlacementTarget as Panel).FindName("valueBox") as ComboBox;
            CommitValue(textBox);
        }

        /// <summary>
        /// Reads the element's DataContext as the requested Property subtype and asserts both that
        /// the element is a FrameworkElement and that the cast succeeded.
        /// </summary>
        private PropertyType GetPropertyData<PropertyType>(object element) where PropertyType: Property
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            System.Diagnostics.Trace.Assert(frameworkElement != null);
            PropertyType propertyData = frameworkElement.DataContext as PropertyType;
            System.Diagnostics.Trace.Assert(propertyData != null);
            return propertyData;
        }
    }
}
