/*
 * A WPF ComboBox whose editable text accepts only a number within configured limits on integer
 * digits, decimal digits and a leading minus sign. Three dependency properties set the limits:
 * nine integer digits, no decimals and no sign by default. The PreviewKeyDown handler turns each
 * key into a character with GetCharFromKeyEvent, builds the text the key would produce, checks it
 * character by character, and then either writes it and moves the caret or drops the key.
 * Clipboard shortcuts filter clipboard text through UnmaskText.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CustomControls
{
	public partial class NumericComboBox : ComboBox
	{
		private static readonly DependencyProperty IntegerPartProperty;

		private static readonly DependencyProperty DecimalPartProperty;

		private static readonly DependencyProperty AllowSignProperty;

		public NumericComboBox()
		{
			this.InitializeComponent();
		}

		static NumericComboBox()
		{
			FrameworkPropertyMetadata defaultValue = new FrameworkPropertyMetadata(9);
			FrameworkPropertyMetadata defaultValue2 = new FrameworkPropertyMetadata(0);
			FrameworkPropertyMetadata defaultValue3 = new FrameworkPropertyMetadata(false);
			// With DecimalPart at its default of 0, any '.' makes the text invalid, so the box
			// holds whole numbers only.
			NumericComboBox.IntegerPartProperty = DependencyProperty.Register("IntegerPart", typeof(int), typeof(NumericComboBox), defaultValue);
			NumericComboBox.DecimalPartProperty = DependencyProperty.Register("DecimalPart", typeof(int), typeof(NumericComboBox), defaultValue2);
			NumericComboBox.AllowSignProperty = DependencyProperty.Register("AllowSign", typeof(bool), typeof(NumericComboBox), defaultValue3);
		}

		public int IntegerPart
		{
			get
			{
				return (int)this.GetValue(NumericComboBox.IntegerPartProperty);
			}
			set
			{
				this.SetValue(NumericComboBox.IntegerPartProperty, value);
			}
		}

		public int DecimalPart
		{
			get
			{
				return (int)this.GetValue(NumericComboBox.DecimalPartProperty);
			}
			set
			{
				this.SetValue(NumericComboBox.DecimalPartProperty, value);
			}
		}

		public bool AllowSign
		{
			get
			{
				return (bool)this.GetValue(NumericComboBox.AllowSignProperty);
			}
			set
			{
				this.SetValue(NumericComboBox.AllowSignProperty, value);
			}
		}

		private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// The editable text lives in the template's PART_EditableTextBox, so all caret and
			// selection logic works on that inner TextBox.
			TextBox textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
			string text = textBox.Text;
			char charFromKeyEvent = NumericComboBox.GetCharFromKeyEvent(e);
			int caretIndex = textBox.CaretIndex;
			string newText = "";
			bool invalidChar = false;
			bool tooManyDigits = false;
			bool hasSign = false;
			int integerDigits = 0;
			bool hasDecimalPoint = false;
			int decimalDigits = 0;
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				// Ctrl with A, C, V or X is handled here. Other Ctrl combinations fall through to
				// the normal character checks.
				if ("ACVX".Contains(charFromKeyEvent.ToString().ToUpper()))
				{
					// The clipboard text keeps only digits, '.' and '-' before it is used.
					string clipboardText = NumericComboBox.UnmaskText(Encoding.UTF8.GetString(Encoding.Unicode.GetBytes(Clipboard.GetText())));
					string pastedText = textBox.SelectionLength > 0 ? textBox.Text.Replace(textBox.SelectedText, clipboardText) : textBox.Text.Insert(caretIndex, clipboardText);
					// A paste is refused unless the text after the paste splits on '.' into
					// exactly two pieces, which means it holds exactly one point.
					if (pastedText.Split(new char[]
					{
						'.'
					}).Length != 2 && charFromKeyEvent.ToString().ToUpper() == "V")
					{
						e.Handled = true;
						return;
					}
					// Cutting a selection that contains the point replaces the selection with a
					// single '.', so the point survives the cut.
					if (textBox.SelectedText.Contains(".") && charFromKeyEvent.ToString().ToUpper() == "X")
					{
						textBox.Text = textBox.Text.Replace(textBox.SelectedText, ".");
						e.Handled = true;
						return;
					}
					// In the remaining cases the filtered text is written back to the clipboard.
					// The event is left unhandled, so the TextBox's own command still runs.
					Clipboard.SetText(clipboardText, TextDataFormat.Text);
					return;
				}
			}
			// Arrow keys, Tab and Enter pass through unhandled and keep their default behaviour.
			if (charFromKeyEvent == '<' || charFromKeyEvent == '>' || charFromKeyEvent == '\t' || charFromKeyEvent == '\r')
			{
				return;
			}
			if (charFromKeyEvent == '\b')
			{
				// Backspace just after the point moves the caret over the point instead of
				// deleting it. For example, with "12.5" and the caret at 3, the caret moves to 2.
				if (textBox.SelectionLength == 0 && caretIndex > 0 && textBox.Text.Substring(caretIndex - 1, 1) == ".")
				{
					textBox.CaretIndex--;
					e.Handled = true;
					return;
				}
				// A selection that contains the point shrinks to a single '.', and the caret
				// returns to its old index.
				if (textBox.SelectionLength > 0 && textBox.SelectedText.Contains("."))
				{
					textBox.Text = textBox.Text.Replace(textBox.SelectedText, ".");
					textBox.CaretIndex = caretIndex;
					e.Handled = true;
					return;
				}
				e.Handled = false;
				return;
			}
			else if (charFromKeyEvent == '\u007f')
			{
				// Delete mirrors Backspace: it steps right over a point at the caret instead of
				// removing it.
				if (textBox.SelectionLength == 0 && caretIndex < textBox.Text.Length && textBox.Text.Substring(caretIndex, 1) == ".")
				{
					textBox.CaretIndex++;
					e.Handled = true;
					return;
				}
				if (textBox.SelectionLength > 0 && textBox.SelectedText.Contains("."))
				{
					textBox.Text = textBox.Text.Replace(textBox.SelectedText, ".");
					textBox.CaretIndex = caretIndex;
					e.Handled = true;
					return;
				}
				e.Handled = false;
				return;
			}
			// While the selection holds the point, only '.' can replace it, unless the whole text
			// is selected.
			if (textBox.SelectedText.Contains(".") && charFromKeyEvent != '.' && textBox.Text.Length != textBox.SelectionLength)
			{
				e.Handled = true;
				return;
			}
			// In overwrite mode, the next character is selected so that the typed key replaces it.
			// The point is never overwritten this way.
			if (Keyboard.IsKeyToggled(Key.Insert) && textBox.SelectionLength == 0 && text.Length > caretIndex && text.Substring(caretIndex, 1) != ".")
			{
				textBox.SelectionLength = 1;
			}
			// The candidate text splices the key in place of the selection. For example, "12.5"
			// with the caret at 2 and the key '3' gives "123.5".
			newText = text.Substring(0, caretIndex) + charFromKeyEvent.ToString() + text.Substring(caretIndex + textBox.SelectionLength);
			// When DecimalPart is 2 and "1.25" gets a '0' at the end, the candidate "1.250" has 3
			// fractional digits and ends in 0, so the 0 is dropped.
			if (this.DecimalPart > 0 && newText.IndexOf(".") > -1 && newText.Length - newText.IndexOf(".") - 1 == this.DecimalPart + 1 && newText.EndsWith("0"))
			{
				newText = newText.Substring(0, newText.Length - 1);
			}
			// Typing '-' or '.' directly on the same character steps the caret over it instead of
			// inserting a duplicate.
			if ("-.".IndexOf(charFromKeyEvent) > -1 && caretIndex < text.Length && text.Substring(caretIndex, 1) == charFromKeyEvent.ToString())
			{
				textBox.CaretIndex++;
				e.Handled = true;
				return;
			}
			foreach (char c in newText)
			{
				if (c == '-')
				{
					// A minus is valid only if AllowSign is set, it is the first character, and no
					// other minus has been seen.
					if (!this.AllowSign || newText.IndexOf(c) > 0 || hasSign)
					{
						invalidChar = true;
					}
					hasSign = true;
				}
				else if (c == '.')
				{
					if (hasDecimalPoint || this.DecimalPart == 0)
					{
						invalidChar = true;
					}
					else if (newText.IndexOf(c) == 0 && charFromKeyEvent == '.')
					{
						// When the point has just been typed at index 0, the caret is stepped back
						// here and the later +1 brings it forward again.
						caretIndex--;
					}
					hasDecimalPoint = true;
				}
				else if (char.IsNumber(c))
				{
					// Digits are counted separately before and after the point. With IntegerPart
					// 9, a tenth integer digit sets tooManyDigits.
					if (hasDecimalPoint)
					{
						decimalDigits++;
						if (decimalDigits > this.DecimalPart)
						{
							tooManyDigits = true;
						}
					}
					else
					{
						integerDigits++;
						if (integerDigits > this.IntegerPart)
						{
							tooManyDigits = true;
						}
					}
				}
				else
				{
					// Any other character, including '\0' from unmapped keys, makes the candidate
					// invalid.
					invalidChar = true;
				}
			}
			if (!invalidChar && !tooManyDigits)
			{
				textBox.Text = newText;
				textBox.CaretIndex = caretIndex + 1;
			}
			// The key is marked handled even when the candidate is accepted, because the text is
			// written above, and the TextBox must not insert the character a second time.
			e.Handled = true;
		}

		/// <summary>
		/// Returns '\0' for keys it does not map. Shifted digit keys give the symbols printed on a
		/// US keyboard.
		/// </summary>
		public static char GetCharFromKeyEvent(KeyEventArgs e)
		{
			bool numberLock = Console.NumberLock;
			bool flag = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
			char result = '\0';
			switch (e.Key)
			{
			case Key.Back:
				result = '\b';
				break;
			case Key.Delete:
				result = '\u007f';
				break;
			case Key.Tab:
				result = '\t';
				break;
			case Key.Return:
				result = '\r';
				break;
			case Key.Decimal:
			case Key.OemPeriod:
				result = '.';
				break;
			case Key.Left:
				result = '<';
				break;
			case Key.Right:
				result = '>';
				break;
			case Key.Subtract:
			case Key.OemMinus:
				if (flag)
				{
					result = '_';
				}
				else
				{
					result = '-';
				}
				break;
			case Key.D1:
				if (flag)
				{
					result = '!';
				}
				else
				{
					result = '1';
				}
				break;
			case Key.D2:
				if (flag)
				{
					result = '@';
				}
				else
				{
					result = '2';
				}
				break;
			case Key.D3:
				if (flag)
				{
					result = '#';
				}
				else
				{
					result = '3';
				}
				break;
			case Key.D4:
				if (flag)
				{
					result = '$';
				}
				else
				{
					result = '4';
				}
				break;
			case Key.D5:
				if (flag)
				{
					result = '%';
				}
				else
				{
					result = '5';
				}
				break;
			case Key.D6:
				if (flag)
				{
					result = '^';
				}
				else
				{
					result = '6';
				}
				break;
			case Key.D7:
				if (flag)
				{
					result = '&';
				}
				else
				{
					result = '7';
				}
				break;
			case Key.D8:
				if (flag)
				{
					result = '*';
				}
				else
				{
					result = '8';
				}
				break;
			case Key.D9:
				if (flag)
				{
					result = '(';
				}
				else
				{
					result = '9';
				}
				break;
			case Key.D0:
				if (flag)
				{
					result = ')';
				}
				else
				{
					result = '0';
				}
				break;
			default:
				// With NumLock on, the digit comes from the enum name, so NumPad7 gives '7'. With
				// NumLock off, NumPad4 and NumPad6 act as left and right arrows, and the other
				// keypad keys give '\0'.
				if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
				{
					if (numberLock)
					{
						result = Convert.ToChar(e.Key.ToString().Replace("NumPad", ""));
					}
					else
					{
						if (e.Key == Key.NumPad4)
						{
							result = '<';
						}
						if (e.Key == Key.NumPad6)
						{
							result = '>';
						}
					}
				}
				if (e.Key >= Key.A && e.Key <= Key.Z)
				{
					// Letter keys give their uppercase letter from the enum name. The Ctrl
					// shortcut check relies on this.
					result = Convert.ToChar(e.Key.ToString());
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Keeps only digits, '.' and '-' in their original order. For example, "-1,234.5" becomes
		/// "-1234.5".
		/// </summary>
		public static string UnmaskText(string Text)
		{
			string text = "";
			foreach (char c in Text)
			{
				if ("1234567890.-".IndexOf(c) > -1)
				{
					text += c.ToString();
				}
			}
			return text;
		}
	}
}
