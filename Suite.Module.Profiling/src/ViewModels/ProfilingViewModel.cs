using Suite.Utilities.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Common.ViewModels;
using Suite.Module.Profiling.Interfaces;
using Suite.Module.Profiling.Models;
using Telerik.Windows.Controls;
using log4net;
using Suite.Module.Motors.Models;
using Suite.Utilities;
using Suite.Module.Profiling.Views;
using Suite.Module.Common.Views;
using Suite.Module.Common.Events;

namespace Suite.Module.Profiling.ViewModels
{
	public class ProfilingViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public event EventHandler UpdateChartChanged;
		public event EventHandler ProfilingEndedApplicationUpdate;

		public ICommand StartPauseCommand { get; set; }
		public ICommand StopCommand { get; set; }
		public ICommand CommentCommand { get; set; }
		public IAppInfrastructure AppInfrastructure { get; set; }
		public IProfilingModel Model { get; set; }

		private double delayBetween;
		private bool _isProfiling;
		private RadWindow _commentWindow;
		private bool _hasUserStoppedProfilingExperiment;
		private bool _showLabels;
		private string _profilingDuration;

		/// <summary>
		/// ProfilingViewModel constructor
		/// </summary>
		/// <param name="appInfrastructure">The infrastructure for the app</param>
		#region ProfilingViewModel(appInfrastructure)

		public ProfilingViewModel(IAppInfrastructure appInfrastructure, IProfilingModel model)
		{
			// Set locale to invariant culture
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

			AppInfrastructure = appInfrastructure;
			Model = model;
			Model.SensorLinePointsChanged += OnSensorLinePointsChanged;
			Model.StatusMessageChanged += OnStatusMessageChanged;
			Model.ProfilingEnded += OnProfilingEnded;
			Model.ProfilingPropertyChanged += OnProfilingPropertyChanged;

			StartPauseCommand = new RelayCommand(param => StartPauseProfiling());
			StopCommand = new RelayCommand(param => StopProfilingClick());
			CommentCommand = new RelayCommand(param => WriteComment());

			DataMeasurements = new ObservableCollection<SensorChartSeries>();

			StepSize = 100;
			DelayBetween = 1;
			WaitBeforeMeasures = 3;
			MeasurePeriods = 1;
			Start = 0;
			End = 1000;
			Safe = -1000;
			NumberOfCycles = 1;
			Replicates = 1;
			RemainingCycles = NumberOfCycles;
			ShowCalibratedData = true;
			ShowLabels = true;

			StatusMessage = "Ready";

			AppInfrastructure.CloseExperiment += AppInfrastructureCloseExperiment;
		}
		#endregion
		/// <summary>
		/// Calculate Profiling Duration
		/// </summary>
		#region CalculateProfilingDuration
		private void CalculateProfilingDuration()
		{
			double totalDuration = 0;
			// MotorSettings can still be null while the constructor sets its defaults, because
			// each setter recalculates the duration.
			if (MotorSettings != null && !MotorSettings.MoveZManual &&
				!MotorSettings.MoveXManual && !MotorSettings.MoveYManual)
			{
				foreach (MotorModel motor in Model.ProfileMotors)
				{
					if (motor.Axis == Device.Enums.MotorAxis.Z &&
						MotorSettings.MoveZMotor && StepSize != 0)
					{
						int nrOfZMovments;
						//if profiling is active
						var numberOfProfiles = RemainingCycles;
						if (IsProfiling)
						{
							numberOfProfiles--;

							//calculate Number of profiles left
							numberOfProfiles = ProfileTimeEstimator.EstimateNumberOfProfilesLeft(
													numberOfProfiles, MotorSettings,
													this.Model.ProfileMotors);

							// calculate number of times z motor will move
							nrOfZMovments = Convert.ToInt32
											(((End - Start) / StepSize + 1) * (numberOfProfiles - 1));

							totalDuration += nrOfZMovments * motor.ConvertFromDistanceToTime(
													 MotorCalculator.CalculateDistanceUsingSensorAngle(StepSize, SensorAngle));

							// calculate time to go from start position to end after 1 cycle
							int nrOfZ = Convert.ToInt32(((End - motor.Position) / StepSize));
							double totalTime = (nrOfZ * motor.ConvertFromDistanceToTime(StepSize));
							nrOfZMovments += nrOfZ;
							totalDuration += totalTime;

							//// calculate time from actual position to Safe
							totalDuration += numberOfProfiles * motor.ConvertFromDistanceToTime(End - Safe);
						}

						//if profiling is inactive
						else
						{
							totalDuration += ProfileTimeEstimator.EstimateTimeFromActualPositionToStartPosition(
								this.Model.ProfileMotors, Safe, this.MotorSettings);

							// calculate time from actual position to Safe before cycle
							numberOfProfiles = ProfileTimeEstimator.EstimateNumberOfZMovementsBeforeProfiling(
										numberOfProfiles, MotorSettings);
							totalDuration += numberOfProfiles * motor.ConvertFromDistanceToTime(End - Safe);

							// calculate number of times z motor will move
							nrOfZMovments = Convert.ToInt32
											(((End - Start) / StepSize + 1) * numberOfProfiles);

							totalDuration += nrOfZMovments * motor.ConvertFromDistanceToTime(
													  MotorCalculator.CalculateDistanceUsingSensorAngle(StepSize, SensorAngle));
						}
						// Wait time depends on the number of Z stops as well as cycles, so
						// nrOfZMovments must be assigned in both branches above.
						totalDuration += ProfileTimeEstimator.EstimateStaticWaitTime(Replicates, WaitBeforeMeasures,
							MeasurePeriods, DelayBetween, RemainingCycles, nrOfZMovments);
					}
					else if (motor.Axis == Device.Enums.MotorAxis.X && MotorSettings.MoveXMotor)
					{
						int nrOfMovmentsX;
						//if profiling is active
						if (IsProfiling)
						{
							// The +1 counts the stop at the end position; for example, EndX 50,
							// position 20, step 10 gives 4 moves. Both division and truncation use
							// the double to int conversion of Convert.ToInt32, which rounds half
							// to even.
							nrOfMovmentsX = Convert.ToInt32((MotorSettings.EndX - motor.Position) / MotorSettings.StepSizeX + 1);
							totalDuration += nrOfMovmentsX * motor.ConvertFromDistanceToTime(MotorSettings.StepSizeX);
						}
						else
						{
							nrOfMovmentsX = Convert.ToInt32((MotorSettings.EndX - MotorSettings.StartX) / MotorSettings.StepSizeX + 1);
							totalDuration += nrOfMovmentsX * motor.ConvertFromDistanceToTime(MotorSettings.StepSizeX);
						}
					}
					else if (motor.Axis == Device.Enums.MotorAxis.Y && MotorSettings.MoveYMotor)
					{
						int nrOfMovmentsY;
						//if profiling is active
						if (IsProfiling)
						{
							nrOfMovmentsY = Convert.ToInt32((MotorSettings.EndY - motor.Position) / MotorSettings.StepSizeY + 1);
							totalDuration += nrOfMovmentsY * motor.ConvertFromDistanceToTime(MotorSettings.StepSizeY);
						}
						else
						{
							nrOfMovmentsY = Convert.ToInt32((MotorSettings.EndY - MotorSettings.StartY) / MotorSettings.StepSizeY + 1);
							totalDuration += nrOfMovmentsY * motor.ConvertFromDistanceToTime(MotorSettings.StepSizeY);
						}
					}

				}
				ProfilingDuration = ProfileTimeEstimator.GetEstimatedTime(totalDuration);
			}
			else
			{
				ProfilingDuration = "Duration ~ N/A using manual motor";
			}
		}
		#endregion

		/// <summary>
		/// Event handler for closing of experiment
		/// - Clean up and disconnect from devices
		/// </summary>
		#region AppInfrastructureCloseExperiment(sender, e)

		private void AppInfrastructureCloseExperiment(object sender, EventArgs e)
		{
			// All subscriptions are removed before disconnecting so that late model events cannot
			// reach this closed view model.
			AppInfrastructure.CloseExperiment -= AppInfrastructureCloseExperiment;

			Model.SensorLinePointsChanged -= OnSensorLinePointsChanged;
			Model.StatusMessageChanged -= OnStatusMessageChanged;
			Model.ProfilingEnded -= OnProfilingEnded;
			Model.ProfilingPropertyChanged -= OnProfilingPropertyChanged;

			DataMeasurements.Clear();
			Model.Disconnect();
		}
		#endregion

		/// <summary>
		/// Profiling properties changed
		/// </summary>
		/// <param name="sender">Originator of event</param>
		/// <param name="e">Additional parameters</param>
		#region OnProfilingPropertyChanged

		private void OnProfilingPropertyChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(() => RemainingCycles);
		}
		#endregion

		/// <summary>
		/// Profiling has ended
		/// </summary>
		/// <param name="sender">Originator of event</param>
		/// <param name="e">Additional parameters</param>
		#region OnProfilingEnded

		private void OnProfilingEnded(object sender, EventArgs e)
		{
			// This must be cleared before StopProfilingClick so a natural end does not show the
			// return-to-safe prompt and Model.StopProfiling gets false.
			_hasUserStoppedProfilingExperiment = false;
			StopProfilingClick();
		}
		#endregion

		/// <summary>
		/// Show all profiles or clear them in graph
		/// </summary>
		#region property ShowAllProfiles

		public bool ShowAllProfiles
		{
			get { return Model.ShowAllProfiles; }
			set
			{
				Model.ShowAllProfiles = value;
				if (value)
				{
					// Every profile of every series follows the new value, so this overrides any
					// per-profile checks made before.
					foreach (SensorChartSeries dataSeries in DataMeasurements)
					{
						foreach (SingleProfile profileSeries in dataSeries.Profiles)
						{
							profileSeries.IsChecked = true;
						}
					}
				}
				else
				{
					foreach (SensorChartSeries dataSeries in DataMeasurements)
					{
						foreach (SingleProfile profileSeries in dataSeries.Profiles)
						{
							profileSeries.IsChecked = false;
						}
					}
				}
				OnPropertyChanged(() => ShowAllProfiles);
			}
		}
		#endregion

		/// <summary>
		/// Event handler for points received
		/// </summary>
		/// <param name="sender">Originator of event</param>
		/// <param name="eventArgs">Additional parameters</param>
		#region OnSensorLinePointsChanged(sender, eventArgs)

		private void OnSensorLinePointsChanged(object sender, EventArgs eventArgs)
		{
			OnPropertyChanged(() => DataMeasurements);
			UpdateChartChanged?.Invoke(this, null);
		}
		#endregion

		/// <summary>
		/// Event handler for when model status message has changed
		/// </summary>
		/// <param name="sender">Object that fired the event</param>
		/// <param name="e">Event as arguments</param>
		#region OnStatusMessageChanged(sender, e)

		private void OnStatusMessageChanged(object sender, EventArgs e)
		{
			var str = sender as string;
			// The status text doubles as a signal: "emergency_stop" in any case ends the run
			// before the message is logged and shown. sender is expected to be a string; another
			// type makes str null and ToLower throws.
			if (str.ToLower() == "emergency_stop") StopProfilingClick();

			Log.Info("StatusMessage: " + str);

			StatusMessage = str;
		}
		#endregion

		/// <summary>
		/// Start profiling method is called when the Start button is clicked
		/// </summary>
		#region StartProfiling()

		private void StartPauseProfiling()
		{
			// request message containing the listbox sensors
			AppInfrastructure.Messenger.Register<MsgSensorsSelected>(this, SetSensor);
			AppInfrastructure.Messenger.Send(new MsgRequestSensorsSelected());

			// Any path that then ends the run through the Stop button asks about returning to
			// safe. OnProfilingEnded clears this flag first, so a run that ends by itself skips
			// the dialog.
			_hasUserStoppedProfilingExperiment = true;

			// The toggle runs before the IsProfiling check, so the first click sets the paused
			// flag to true, which the IsProfilingPaused setter maps to Model.Resume(); every
			// failed check below sets it back to false.
			IsProfilingPaused = !IsProfilingPaused;

			if (!IsProfiling)
			{
				if (SelectedSensors != null && SelectedSensors.Count != 0)
				{
					// An empty string means every check passed; each failed rule adds its own
					// line.
					string userInputProblems = CheckForWrongUserInput();
					if (userInputProblems == "")
					{
						WarnForUncalibratedSensors();
						//if need to warn for motors not in 0 position
						if (!WarnForMotorPositions())
						{
							// The run starts before the duration is calculated and before
							// IsProfiling is set. The estimate therefore uses the inactive branch,
							// from the start position.
							Model.StartProfiling();
							CalculateProfilingDuration();
							//set that profiling has begun
							IsProfiling = true;
						}

					}
					else
					{
						IsProfilingPaused = false;
						RadWindow.Alert(new DialogParameters
						{
							Content = userInputProblems,
							Header = "Wrong inputs",
							Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
						});
					}
				}
				else
				{
					IsProfilingPaused = false;
					RadWindow.Alert(new DialogParameters
					{
						Content = "Please select a sensor!",
						Header = "Select sensor",
						Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
					});
				}

			}
		}
		#endregion

		/// <summary>
		/// Stop profiling method is called when the Stop button is clicked
		/// </summary>
		#region StopProfiling()

		private void StopProfilingClick()
		{
			if (IsProfiling)
			{
				StopProfiling();
				if (_hasUserStoppedProfilingExperiment)
				{
					RadWindow.Confirm(
						new DialogParameters
						{
							Content = "The profiling is stopped. Do you want to return to safe position?",
							Header = "Profiling stopped",
							Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
							CancelButtonContent = "No",
							OkButtonContent = "Yes",
							Closed = OnStopProfilingConfirmed
						});
				}
			}
		}


		private void OnStopProfilingConfirmed(object sender, WindowClosedEventArgs e)
		{
			if (e.DialogResult == true)
			{
				Model.ReturnMotorsToSafe();
			}

		}

		private void StopProfiling()
		{
			try
			{
				// IsProfiling is cleared first so StopProfilingClick cannot re-enter, and the
				// motor settings UI is re-enabled even if the model call below throws.
				IsProfiling = false;
				Log.Debug("StopProfiling 1");
				// not paused anymore (back to original state)
				IsProfilingPaused = false;
				Log.Debug("StopProfiling 2");
				// stop profiling in background
				Model.StopProfiling(_hasUserStoppedProfilingExperiment);

				Log.Debug("StopProfiling 3");
				// notify application of update
				if (ProfilingEndedApplicationUpdate != null)
				{
					ProfilingEndedApplicationUpdate?.Invoke(this, null);
				}
				Log.Debug("StopProfiling 4");
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
		#endregion

		/// <summary>
		/// Set selected sensors
		/// </summary>
		/// <param name="msgSensors">Selected sensors</param>
		#region SetSensor(msgSensors)

		private void SetSensor(MsgSensorsSelected msgSensors)
		{
			if (msgSensors.Sensors != null)
			{
				SelectedSensors = msgSensors.Sensors;
			}
		}

		#endregion

		/// <summary>
		/// Warn User for motors not in position 0
		/// </summary>
		/// <returns>true when the motors were warned for, so the start waits for the answer</returns>
		#region WarnForMotorPositions

		private bool WarnForMotorPositions()
		{
			bool flag = true;
			string motorsNames = " ";
			foreach (MotorModel motor in MotorSettings.ProfileMotors)
			{
				//  if not in safe position, user needs to be warned
				if (motor.Position != 0)
				{
					// A motor passes if it is at exactly 0 or within 10 of Safe; with Safe =
					// -1000, any position from -1010 to -990 passes.
					if ((motor.Position > (Safe + 10d)) || (motor.Position < (Safe - 10d)))
					{
						motorsNames = motorsNames + motor.Name + " ";
						flag = false;

					}
				}
			}
			if (!flag)
			{
				var warningMessage = "Be aware that motor(s) " + motorsNames + " are not at position 0 or in safe position.";
				RadWindow.Confirm(
					new DialogParameters
					{
						Content = warningMessage,
						Header = " ",
						Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
						CancelButtonContent = "Continue",
						OkButtonContent = "Cancel",
						Closed = OnStopMotorsProfilingConfirmed
					});
			}

			// RadWindow.Confirm does not block here, so a warned start is held back and
			// OnStopMotorsProfilingConfirmed starts the run or cancels it on the user's answer.
			return !flag;
		}


		private void OnStopMotorsProfilingConfirmed(object sender, WindowClosedEventArgs e)
		{
			if (e.DialogResult == true)
			{
				IsProfilingPaused = false;
			}
			else
			{
				Model.StartProfiling();
				CalculateProfilingDuration();
				IsProfiling = true;
			}
		}

		#endregion


		/// <summary>
		/// Warn User for not calibrated sensors
		/// </summary>
		#region WarnForUncalibratedSensors()

		private void WarnForUncalibratedSensors()
		{
			var warningMessage = "Be aware that the following sensors are not calibrated:" + "\n";
			bool messageConstructed = false;
			foreach (ISensor sens in SelectedSensors)
			{
				if (sens.IsCalibrated == false)
				{
					warningMessage = warningMessage + " - " + sens.Name + "\n";
					messageConstructed = true;
				}
			}
			if (messageConstructed)
			{
				RadWindow.Alert(warningMessage);
			}
		}
		#endregion


		/// <summary>
		/// Method to show View for user to write comment
		/// </summary>
		#region WriteComment()

		private void WriteComment()
		{
			_commentWindow = new RadWindow
			{
				Header = "Comment",
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				ResizeMode = ResizeMode.NoResize,
				Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
				IsTopmost = true
			};

			var view = new CommentView();
			var viewModel = (CommentViewModel)view.DataContext;
			// The handler is only attached when the view supplies a CommentViewModel as its
			// DataContext; otherwise the dialog cannot submit a comment.
			if (viewModel != null) viewModel.CommentAdded += ViewModelOnCommentAdded;
			_commentWindow.Content = view;
			_commentWindow.ShowDialog();
		}
		#endregion

		/// <summary>
		/// Eventhandler when comment has been added and pass comment to model
		/// </summary>
		/// <param name="sender">The object which raised the event</param>
		/// <param name="eventArgs">State of event</param>
		#region ViewModelOnCommentAdded

		private void ViewModelOnCommentAdded(object sender, CommentAddedEventArgs eventArgs)
		{
			Model.AddComment(eventArgs.Time, eventArgs.Comment);
			// This closes the window held in the field, so it must be the window opened by the
			// latest WriteComment call.
			_commentWindow.Close();
		}
		#endregion


		/// <summary>
		/// Checking for wrong user input:
		/// </summary>
		#region CheckForWrongUserInput()
		private string CheckForWrongUserInput()
		{
			StringBuilder message = new StringBuilder();
			if (StepSize == 0)
			{
				message.Append("'StepSize'(motor Z) cannot be 0." + "\n");
			}
			if (DelayBetween == 0)
			{
				message.Append("'Delay Between' cannot be 0." + "\n");
			}
			if (WaitBeforeMeasures == 0)
			{
				message.Append("'Wait before measure' cannot be 0." + "\n");
			}
			if (MeasurePeriods == 0)
			{
				message.Append("'Measure period' cannot be 0." + "\n");
			}

			// The X and Y checks only apply when that axis is not set to None; a zero step would
			// also divide by zero in the duration estimate.
			if ((!MotorSettings.MoveXNone) && (MotorSettings.StepSizeX == 0))
			{
				message.Append("'StepSize'(motor X) cannot be 0." + "\n");
			}
			if ((!MotorSettings.MoveXNone) && (MotorSettings.StartX >= MotorSettings.EndX))
			{
				message.Append("'Start' cannot be greater than or equal to 'End'(motor X)" + "\n");
			}

			if ((!MotorSettings.MoveYNone) && (MotorSettings.StepSizeY == 0))
			{
				message.Append("'StepSize'(motor Y) cannot be 0." + "\n");
			}
			if ((!MotorSettings.MoveYNone) && (MotorSettings.StartY >= MotorSettings.EndY))
			{
				message.Append("'Start' cannot be greater than or equal to 'End'(motor Y)" + "\n");
			}
			return message.ToString();
		}
		#endregion


		/// <summary>
		/// MotorSettings (for this module only) - check motor settings for experiment
		/// </summary>
		#region property MotorSettings

		public MotorSettingsViewModel MotorSettings
		{
			get { return Model.MotorSettings; }
			set
			{
				Model.MotorSettings = value;
				CalculateProfilingDuration();

			}
		}
		#endregion

		/// <summary>
		/// IsProfilingPaused (for this module only) - check IsProfilingPaused for experiment
		/// </summary>
		#region property IsProfilingPaused

		public bool IsProfilingPaused
		{
			get { return Model.IsProfilingPaused; }
			// The flag is inverted relative to its name: true calls Model.Resume() and false calls
			// Model.Pause(), so StartPauseProfiling's toggle alternates resume and pause while a
			// run is active.
			set
			{
				Model.IsProfilingPaused = value;
				if (value)
				{
					Model.Resume();
				}
				else
				{
					Model.Pause();
				}
				OnPropertyChanged(() => IsProfilingPaused);
			}
		}
		#endregion

		/// <summary>
		/// ShowCalibratedData (for this module only) - check ShowCalibratedData for experiment
		/// </summary>
		#region property ShowCalibratedData

		public bool ShowCalibratedData
		{
			get { return Model.ShowCalibratedData; }
			set
			{
				Model.ShowCalibratedData = value;
				OnPropertyChanged(() => ShowCalibratedData);
				// Raising the points-changed notification makes the chart redraw with the new
				// display option.
				OnSensorLinePointsChanged(this, null);
			}
		}
		#endregion

		/// <summary>
		/// ShowLabels (for this module only) - check ShowLabels for experiment
		/// </summary>
		#region property ShowLabels

		public bool ShowLabels
		{
			get { return _showLabels; }
			set
			{
				_showLabels = value;
				OnPropertyChanged(() => ShowLabels);
				OnSensorLinePointsChanged(this, null);
			}
		}
		#endregion

		/// <summary>
		/// IList of SelectedSensors (for this module only) - check if Sensor is set for experiment
		/// </summary>
		#region property SelectedSensors
		public IList<ISensor> SelectedSensors
		{
			get { return Model.SelectedSensors; }
			set
			{
				Model.SelectedSensors = value;
				OnPropertyChanged(() => SelectedSensors);
			}
		}
		#endregion




		/// <summary>
		/// DataMeasurements (for this module only) - Data to be displayed in chart
		/// </summary>
		#region property DataMeasurements

		public ObservableCollection<SensorChartSeries> DataMeasurements
		{
			get { return Model.DataSeries; }
			private set
			{
				Model.DataSeries = value;
				OnPropertyChanged(() => DataMeasurements);
			}
		}
		#endregion

		/// <summary>
		/// Statusmessage (for this module only) - StatusMessage for experiment
		/// </summary>
		#region property StatusMessage

		public string StatusMessage
		{
			get { return Model.StatusMessage; }
			set
			{
				Model.StatusMessage = value;
				OnPropertyChanged(() => StatusMessage);
			}
		}
		#endregion



		/// <summary>
		/// Start (for this module only) - Start position in mm (Motor Z)  for experiment
		/// </summary>
		#region property Start

		public int Start
		{
			get { return Model.Start; }
			set
			{
				Model.Start = value;
				OnPropertyChanged(() => Start);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// End (for this module only) - End position in mm (Motor Z) for experiment
		/// </summary>
		#region property End

		public int End
		{
			get { return Model.End; }
			set
			{
				Model.End = value;
				OnPropertyChanged(() => End);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// StepSize (for this module only) - StepSize in mm for experiment
		/// </summary>
		#region property StepSize

		public int StepSize
		{
			get { return Model.StepSize; }
			set
			{
				Model.StepSize = value;
				OnPropertyChanged(() => StepSize);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// NumberOfCycles (for this module only) - NumberOfCycles for experiment
		/// </summary>
		#region property NumberOfCycles

		public int NumberOfCycles
		{
			get { return Model.NumberOfCycles; }
			set
			{
				Model.NumberOfCycles = value;
				// Changing the cycle count resets the remaining count, which also recalculates the
				// duration; a change during a run would therefore restart the count.
				RemainingCycles = NumberOfCycles;
				OnPropertyChanged(() => NumberOfCycles);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// DelayBetween (for this module only) - DelayBetween in seconds for experiment
		/// </summary>
		#region property DelayBetween

		public double DelayBetween
		{
			get { return Model.DelayBetween; }
			set
			{
				Model.DelayBetween = value;
				OnPropertyChanged(() => DelayBetween);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// WaitBeforeMeasures (for this module only) - WaitBeforeMeasures in seconds for experiment
		/// </summary>
		#region property WaitBeforeMeasures

		public double WaitBeforeMeasures
		{
			get { return Model.WaitBeforeMeasures; }
			set
			{
				Model.WaitBeforeMeasures = value;
				OnPropertyChanged(() => WaitBeforeMeasures);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// MeasurePeriods (for this module only) - MeasurePeriods weighted by uncertainty for experiment
		/// </summary>
		#region property MeasurePeriods

		public double MeasurePeriods
		{
			get { return Model.MeasurePeriods; }
			set
			{
				Model.MeasurePeriods = value;
				OnPropertyChanged(() => MeasurePeriods);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// Safe (for this module only) - Position in mm where it's safe to move Motor Z for experiment
		/// </summary>
		#region property Safe

		public int Safe
		{
			get { return Model.Safe; }
			set
			{
				Model.Safe = value;
				OnPropertyChanged(() => Safe);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// RemainingCycles (for this module only) - Number of cycles left for experiment
		/// </summary>
		#region property RemainingCycles

		public int RemainingCycles
		{
			get { return Model.RemainingCycles; }
			set
			{
				Model.RemainingCycles = value;
				OnPropertyChanged(() => RemainingCycles);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// Replicates (for this module only) - Replicates amount before motor moves
		/// </summary>
		#region property Replicates

		public int Replicates
		{
			get { return Model.Replicates; }
			set
			{
				Model.Replicates = value;
				OnPropertyChanged(() => Replicates);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// SensorAngle (for this module only) - The angle of the sensor
		/// </summary>
		#region property SensorAngle

		public int SensorAngle
		{
			get { return Model.SensorAngle; }
			set
			{
				Model.SensorAngle = value;
				OnPropertyChanged(() => SensorAngle);
				CalculateProfilingDuration();
			}
		}
		#endregion

		/// <summary>
		/// IsProfiling (for this module only) - IsProfiling flag is true if profiling under way
		/// </summary>
		#region property IsProfiling

		public bool IsProfiling
		{
			get { return _isProfiling; }
			set
			{
				//Makes sure that motor options are not changeable
				//while performing an experiment
				MotorSettings.IsMotorSettingsUiEnabled = !value;
				_isProfiling = value;
				OnPropertyChanged(() => IsProfiling);
			}
		}
		#endregion

		/// <summary>
		/// ProfilingDuration
		/// </summary>
		#region property ProfilingDuration
		public string ProfilingDuration
		{
			get { return _profilingDuration; }
			set
			{
				_profilingDuration = value;
				OnPropertyChanged(() => ProfilingDuration);
			}
		}
		#endregion
	}
}
