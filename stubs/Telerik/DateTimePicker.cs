// Stand-in for Telerik UI for WPF's RadDateTimePicker: a text box holding a date and time, shown and
// read in its Culture; typing a valid value sets SelectedValue, setting SelectedValue shows it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadDateTimePicker : TextBox
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            var text = picker.SelectedValue?.ToString("G", picker.Culture) ?? "";
            if (picker.Text != text)
                picker.Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DateTime value;
            if (DateTime.TryParse(Text, Culture, DateTimeStyles.None, out value) && value != SelectedValue)
                SelectedValue = value;
        }
    }
}
