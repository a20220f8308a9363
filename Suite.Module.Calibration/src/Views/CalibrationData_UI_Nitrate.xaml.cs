/*
 * Code-behind for the nitrate calibration data control. One handler blocks all typed text, and
 * another lets a text box take only digits, a single decimal point and a leading minus sign.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Interaction logic for CalibrationData_UI_Nitrate.xaml
    /// </summary>
    public partial class CalibrationData_UI_Nitrate : UserControl
    {
        public CalibrationData_UI_Nitrate()
        {
            InitializeComponent();
            concentrationNum.NumberFormatInfo = new NumberFormatInfo() { NumberGroupSeparator = "" };
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = true;
        }

      

        private void TextBox_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox t = (TextBox)sender;
           
            // A second point is refused, e.g. typing "." into "3.5" is cancelled.
            if (e.Text == "." && t.Text.Contains("."))
            {
                e.Handled = true;
                return;
            }

            // A minus is accepted only with the caret at position 0, so "-2" can be typed but "2-"
            // cannot.
            if (e.Text == "-" && t.SelectionStart != 0)
            {
                e.Handled = true;
                return;
            }

            // The pattern is unanchored, so input passes if any one of its characters is a digit,
            // point or minus.
            if (!Regex.IsMatch(e.Text, "[0-9\\.\\-]"))
            {
                e.Handled = true;
            }
        }
        
        private static readonly Regex _regexFloat = new Regex("[^0-9\\.\\-]+");
    }
}
