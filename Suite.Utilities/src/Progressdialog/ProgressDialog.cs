/*
 * Shows a modal window while an operation runs on a BackgroundWorker. Execute builds the dialog
 * and wires the worker's events. It starts the worker once the window has loaded and blocks in
 * ShowDialog until completion closes the window. The operation reports through Report: a percent
 * of -1 changes only the sub-label text. On failure or cancellation the returned result holds
 * null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace Suite.Utilities.Progressdialog
{
    public class ProgressDialogSettings
    {
        /// <summary>
        /// No time estimate and no cancel button; the bar starts as a marquee.
        /// </summary>
        public static readonly ProgressDialogSettings WithSubLabel = new ProgressDialogSettings(false, false, true);

        public ProgressDialogSettings(bool showTimeRemaining, bool showCancelButton, bool allowMarquee)
        {
            ShowTimeRemaining = showTimeRemaining;
            ShowCancelButton = showCancelButton;
            AllowMarquee = allowMarquee;
        }

        public bool ShowTimeRemaining { get; }
        public bool ShowCancelButton { get; }
        public bool AllowMarquee { get; }
    }

    public class ProgressDialogResult
    {
        /// <summary>
        /// Set only within this assembly, by Execute once the operation completes without error.
        /// </summary>
        public object Result { get; internal set; }
    }

    /// <summary>
    ///     A modal window that runs an operation on a background worker and shows what the operation reports.
    /// </summary>
    public class ProgressDialog : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ProgressDialogSettings _settings;
        private readonly TextBlock _subLabel = new TextBlock();
        private readonly TextBlock _timeRemaining = new TextBlock();
        private readonly ProgressBar _progressBar = new ProgressBar { Height = 20, Margin = new Thickness(0, 5, 0, 5) };
        /// <summary>
        /// Because RunWorkerAsync is called from Loaded on the UI thread, progress and completion
        /// handlers run on that thread.
        /// </summary>
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private DateTime _started;

        private ProgressDialog(Window owner, string label, ProgressDialogSettings settings)
        {
            _settings = settings;
            Owner = owner;
            Title = label;
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            // The bar stays indeterminate until the first report with a percent of 0 or more.
            _progressBar.IsIndeterminate = settings.AllowMarquee;

            var panel = new StackPanel { Margin = new Thickness(10), Width = 350 };
            panel.Children.Add(new TextBlock { Text = label });
            panel.Children.Add(_subLabel);
            panel.Children.Add(_progressBar);
            if (settings.ShowTimeRemaining)
            {
                panel.Children.Add(_timeRemaining);
            }
            if (settings.ShowCancelButton)
            {
                var cancelButton = new Button { Content = "Cancel", Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
                // Only sets CancellationPending; the operation has to check it and return for the
                // dialog to close.
                cancelButton.Click += (s, e) => _worker.CancelAsync();
                panel.Children.Add(cancelButton);
            }
            Content = panel;
        }

        public static ProgressDialogResult Execute(Window owner, string label, Action<BackgroundWorker> operation, ProgressDialogSettings settings)
        {
            // Adapts an action to the function overload, so its Result is always null.
            return Execute(owner, label, bw =>
            {
                operation(bw);
                return null;
            }, settings);
        }

        public static ProgressDialogResult Execute(Window owner, string label, Func<BackgroundWorker, object> operation, ProgressDialogSettings settings)
        {
            var dialog = new ProgressDialog(owner, label, settings);
            var result = new ProgressDialogResult();

            // The operation's return value becomes the worker's result, which is copied into
            // Result on success.
            dialog._worker.DoWork += (s, e) => e.Result = operation((BackgroundWorker)s);
            dialog._worker.ProgressChanged += (s, e) => dialog.ShowProgress(e.ProgressPercentage, e.UserState as string);
            dialog._worker.RunWorkerCompleted += (s, e) =>
            {
                // The error is logged and not rethrown, and Result stays null.
                if (e.Error != null)
                {
                    Log.Error(label + " failed", e.Error);
                }
                else if (!e.Cancelled)
                {
                    result.Result = e.Result;
                }
                dialog.Close();
            };
            // The timer starts when the worker starts, so the time estimate measures only the
            // operation.
            dialog.Loaded += (s, e) =>
            {
                dialog._started = DateTime.Now;
                dialog._worker.RunWorkerAsync();
            };

            // Blocks until RunWorkerCompleted closes the window.
            dialog.ShowDialog();
            return result;
        }

        /// <summary>
        ///     Shows a text under the label; the progress stays as it is.
        /// </summary>
        public static void Report(BackgroundWorker worker, string message)
        {
            // The -1 makes ShowProgress stop after updating the text.
            worker.ReportProgress(-1, message);
        }

        public static void Report(BackgroundWorker worker, int percent, string message)
        {
            worker.ReportProgress(percent, message);
        }

        private void ShowProgress(int percent, string message)
        {
            if (message != null)
            {
                _subLabel.Text = message;
            }
            // A negative percent leaves the bar and the time estimate unchanged.
            if (percent < 0)
            {
                return;
            }

            _progressBar.IsIndeterminate = false;
            _progressBar.Value = percent;
            if (_settings.ShowTimeRemaining && percent > 0)
            {
                // Elapsed time multiplied by (100 - p) / p: 30 s at 25% gives 90 s remaining. Zero
                // percent is skipped to avoid dividing by zero.
                var remaining = TimeSpan.FromTicks((DateTime.Now - _started).Ticks * (100 - percent) / percent);
                _timeRemaining.Text = "Time remaining: " + remaining.ToString(@"hh\:mm\:ss");
            }
        }
    }
}
