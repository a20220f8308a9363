// Stands in for Telerik UI for WPF: RadWindow, a plain WPF Window whose Alert/Confirm show a MessageBox.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class DialogParameters
    {
        public object Content { get; set; }
        public object Header { get; set; }
        public object OkButtonContent { get; set; }
        public object CancelButtonContent { get; set; }
        public Window Owner { get; set; }
        public WindowStartupLocation? DialogStartupLocation { get; set; }
        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }

    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(RadWindow), new PropertyMetadata(null, (d, e) => ((Window)d).Title = e.NewValue?.ToString()));

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(RadWindow));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        // Kept apart from Window.DialogResult: setting it does not close the window, the caller does.
        public new bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        public bool IsTopmost
        {
            get { return Topmost; }
            set { Topmost = value; }
        }

        public static void Alert(object content)
        {
            Alert(new DialogParameters { Content = content });
        }

        public static void Alert(DialogParameters parameters)
        {
            Show(parameters, MessageBoxButton.OK);
        }

        public static void Confirm(object content, EventHandler<WindowClosedEventArgs> closed)
        {
            Confirm(new DialogParameters { Content = content, Closed = closed });
        }

        public static void Confirm(DialogParameters parameters)
        {
            Show(parameters, MessageBoxButton.OKCancel);
        }

        private static void Show(DialogParameters parameters, MessageBoxButton buttons)
        {
            var text = (parameters.Content as TextBlock)?.Text ?? parameters.Content?.ToString() ?? string.Empty;
            var caption = parameters.Header?.ToString() ?? string.Empty;
            // MessageBox blocks until it is answered, and Closed runs before Alert or Confirm
            // returns. Telerik's predefined dialogs return at once and raise Closed later. The OK
            // and Cancel button texts and the startup location are ignored here.
            var answer = parameters.Owner != null
                ? MessageBox.Show(parameters.Owner, text, caption, buttons)
                : MessageBox.Show(text, caption, buttons);
            parameters.Closed?.Invoke(null, new WindowClosedEventArgs { DialogResult = answer == MessageBoxResult.OK });
        }
    }
}
