/*
 * Attached property that lets a binding close a Telerik RadWindow: each change of the bound value
 * is copied to the window's own DialogResult, and any non-null value then closes the window.
 */
using Telerik.Windows.Controls;

namespace Suite.Module.Common.Utils
{
    using System.Windows;

    public class ModelDialogResult
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(ModelDialogResult),
                new PropertyMetadata(null, BindableDialogResultPropertyChanged));

        public static void SetDialogResult(RadWindow radWindow, bool? value)
        {
            if (radWindow != null)
            {
                radWindow.SetValue(RadWindow.DialogResultProperty, value);
                if (value != null)
                {
                    radWindow.Close();
                }
            }
        }

        public static bool? GetDialogResult(RadWindow radWindow)
        {
            if (radWindow == null) return null;
            // Reads this class's attached property rather than the RadWindow property that the
            // setter writes.
            return radWindow.GetValue(DialogResultProperty) as bool?;
        }

        private static void BindableDialogResultPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // A target that is not a RadWindow becomes null and is ignored.
            SetDialogResult(d as RadWindow, e.NewValue as bool?);
        }
    }
}
