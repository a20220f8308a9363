/*
 * Lets a window's closing run an ICommand set as an attached property, so the decision to close
 * can live outside the window. Setting the property hooks the window's Closing event. On closing,
 * the handler reads the command back from that window, gives it a fresh ClosingCommandParameter
 * and copies the parameter's Cancel to the event.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Suite.Utilities.ViewModel
{
    /// <summary>
    ///     Runs a command when its window is closing; the command may cancel the close through the parameter it gets.
    /// </summary>
    public static class WindowClosingBehavior
    {
        public class ClosingCommandParameter
        {
            public bool Cancel { get; set; }
        }

        public static readonly DependencyProperty ClosingCommandProperty =
            DependencyProperty.RegisterAttached("ClosingCommand", typeof(ICommand), typeof(WindowClosingBehavior),
                new PropertyMetadata(OnClosingCommandChanged));

        public static ICommand GetClosingCommand(Window window)
        {
            return (ICommand)window.GetValue(ClosingCommandProperty);
        }

        public static void SetClosingCommand(Window window, ICommand command)
        {
            window.SetValue(ClosingCommandProperty, command);
        }

        private static void OnClosingCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is Window window)
            {
                // Unhooking first keeps a single subscription however often the property changes,
                // so each close runs the command once.
                window.Closing -= OnWindowClosing;
                window.Closing += OnWindowClosing;
            }
        }

        private static void OnWindowClosing(object sender, CancelEventArgs e)
        {
            var command = GetClosingCommand((Window)sender);
            var parameter = new ClosingCommandParameter();
            // A null command, as after the property is cleared, or one whose CanExecute refuses,
            // leaves the close as it was.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
                e.Cancel = parameter.Cancel;
            }
        }
    }
}
