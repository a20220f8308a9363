/*
 * A warning window that closes itself. startTimer shows a four-second countdown on the OK button,
 * a one-second timer lowers it, and the window closes when the count reaches zero or when OK is
 * clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;


using System.Timers;

namespace Suite.Module.Calibration.Views
{
	/// <summary>
	/// Interaction logic for CalibrationWarningInformationView.xaml
	/// </summary>
	public partial class CalibrationWarningInformationView : RadWindow, IDisposable
	{
		private Timer timer;

		private int displayTimeInSeconds = 4;

		public CalibrationWarningInformationView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Timer until window closes automatically
		/// </summary>
		public void startTimer()
		{
			Dispatcher.Invoke(new Action(() =>
			{
				okButton.Content = displayTimeInSeconds.ToString();
			}));

			// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why button
			// updates go through Dispatcher.Invoke.
			timer = new Timer(1000);
			timer.Elapsed += this.Timer_Elapsed;
			timer.Enabled = true;
		}

		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Starting from 4, the fourth tick brings the count to 0 and closes the window about
			// four seconds after startTimer.
			displayTimeInSeconds--;
			Dispatcher.Invoke(new Action(() =>
			{
				okButton.Content = displayTimeInSeconds;
			}));


			if (displayTimeInSeconds <= 0)
			{
				this.CloseDialogue();
			}
		}

		private string ButtonText { get; set; }

		private void CloseDialogue()
		{
			// Stopping, disposing and Close all run on the UI thread; because timer is set to
			// null, a later Dispose skips it.
			Dispatcher.Invoke((Action) (() =>
			{
				timer.Enabled = false;
				this.timer.Dispose();
				this.timer = null;

				this.Close();
			}));
			
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			this.CloseDialogue();
		}

		public void Dispose()
		{
			this.timer?.Dispose();
		}
	}
}
