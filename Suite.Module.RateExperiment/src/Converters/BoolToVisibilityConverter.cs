/*
 * Maps a bool to one of two configurable Visibility values for WPF bindings, and maps those values
 * back to bool; input of any other kind yields null in either direction.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Suite.Module.RateExperiment.Converters
{
	public class BoolToVisibilityConverter : IValueConverter
	{
		private Visibility _falseValue;
		public Visibility FalseValue
		{
			get
			{
				return this._falseValue;
			}
			set
			{
				this._falseValue = value;
			}
		}

		private Visibility _trueValue;
		public Visibility TrueValue
		{
			get
			{
				return this._trueValue;
			}
			set
			{
				this._trueValue = value;
			}
		}

		/// <summary>
		/// Defaults let a bound false remove the element from layout; XAML can override either
		/// value.
		/// </summary>
		public BoolToVisibilityConverter()
		{
			// set defaults
			this.TrueValue = Visibility.Visible;
			this.FalseValue = Visibility.Collapsed;
		}

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is bool))
				return null;
			return (bool)value ? this.TrueValue : this.FalseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// TrueValue is tested first, so if both properties hold the same Visibility,
			// ConvertBack always returns true for it.
			if (object.Equals(value, this.TrueValue))
				return true;
			if (object.Equals(value, this.FalseValue))
				return false;
			return null;
		}

		#endregion
	}
}
