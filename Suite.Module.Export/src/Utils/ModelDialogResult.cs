/*
 * Attached DialogResult property that lets a binding close a RadWindow. A change copies the value
 * to the window's own DialogResult and closes the window when the value is true or false.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Suite.Module.Export.Utils
{
	public class ModelDialogResult
	{
		public static void SetDialogResult(RadWindow radWindow, bool? value)
		{
			if (radWindow != null)
			{
				radWindow.SetValue(RadWindow.DialogResultProperty, value);
				// Null leaves the window open, so resetting the property does not close it.
				if (value != null)
				{
					radWindow.Close();
				}
			}
		}

		public static bool? GetDialogResult(RadWindow radWindow)
		{
			// Reads the attached property, not RadWindow's own DialogResult.
			return radWindow != null ? radWindow.GetValue(DialogResultProperty) as bool? : null;
		}

		public static readonly DependencyProperty DialogResultProperty =
			DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(ModelDialogResult),
			 new PropertyMetadata(BindableDialogResultPropertyChanged));

		private static void BindableDialogResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SetDialogResult(d as RadWindow, e.NewValue as bool?);
		}
	}
}
