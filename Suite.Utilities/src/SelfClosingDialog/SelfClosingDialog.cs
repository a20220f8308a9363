/*
 * Shows a centred message window that closes itself once a dispatcher timer fires. The timer
 * starts when the window loads, so the time counts from display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Suite.Utilities.SelfClosingDialog
{
    /// <summary>
    ///     A message window that closes itself after the given time.
    /// </summary>
    public class SelfClosingDialog : Window
    {
        public SelfClosingDialog(string header, string text, int milliseconds, bool topmost)
        {
            Title = header;
            Topmost = topmost;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = text, Margin = new Thickness(20) };

            // A DispatcherTimer ticks on the window's UI thread, so Close can be called directly.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) =>
            {
                // Stopped first so that Close runs only once.
                timer.Stop();
                Close();
            };
            // Starting at Loaded makes the given milliseconds count from when the window is shown,
            // not from construction.
            Loaded += (s, e) => timer.Start();
        }
    }
}
