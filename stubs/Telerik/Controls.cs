// Stands in for Telerik UI for WPF: buttons, menus, combo box, expander, text and label controls as their plain WPF bases.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}

namespace Telerik.Windows.Controls
{
    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest element of type T, starting with the element itself (a RadWindow here is its own Window).</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
                element = System.Windows.Media.VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return (T)element;
        }
    }

    public class RadButton : Button
    {
    }

    public class RadToggleButton : ToggleButton
    {
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadExpander : Expander
    {
    }

    public class RadWatermarkTextBox : TextBox
    {
        /// <summary>
        /// This stub shows no watermark when the box is empty, unlike Telerik's
        /// RadWatermarkTextBox, and CurrentText simply reads and writes Text.
        /// </summary>
        public string CurrentText
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    public class Label : System.Windows.Controls.Label
    {
    }

    public class RadMenu : Menu
    {
    }

    public class RadMenuItem : MenuItem
    {
    }

    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
                new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).ContextMenu = (ContextMenu)e.NewValue));

        public T GetClickedElement<T>() where T : DependencyObject
        {
            var target = PlacementTarget;
            var element = target?.InputHitTest(System.Windows.Input.Mouse.GetPosition(target)) as DependencyObject;
            while (element != null && !(element is T))
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            return (T)element;
        }

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }
    }

    public class RadRangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        public RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }

    /// <summary>A text box holding a number: typing sets Value, setting Value shows it, and each change raises ValueChanged.</summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<RadRangeBaseValueChangedEventArgs>), typeof(RadNumericUpDown));

        /// <summary>
        /// Value has no Minimum or Maximum here, so it is never coerced into a range, unlike
        /// Telerik's RadNumericUpDown, which keeps its value between those bounds.
        /// </summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public NumberFormatInfo NumberFormatInfo { get; set; } = NumberFormatInfo.CurrentInfo;

        private double? Parse(string text)
        {
            double parsed;
            return double.TryParse(text, NumberStyles.Float, NumberFormatInfo, out parsed) ? parsed : (double?)null;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RadNumericUpDown)d;
            if (control.Parse(control.Text) != (double?)e.NewValue)
                control.Text = ((double?)e.NewValue)?.ToString(control.NumberFormatInfo) ?? string.Empty;
            control.RaiseEvent(new RadRangeBaseValueChangedEventArgs(ValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            var parsed = Parse(Text);
            if (parsed.HasValue || Text.Length == 0)
                Value = parsed;
        }
    }
}
