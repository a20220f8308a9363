/*
 * Turns a ModuleType into the object to show for it, by asking DependencyResolver for the matching
 * view and passing the application context read at construction. Most cases resolve one view and
 * return it as is. The three sensors-and-motors cases build a composite: they resolve a
 * SensorsMotorsView, fill the sensor and motor slots on the view model it carries, and then call
 * VerifyControls. The single-axis cases set MotorAxis on a resolved PositioningView, and
 * RateExperiment wraps the chamber views in a grid-backed ItemsControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Suite.Application.Common.Enums;
using Suite.Device.Enums;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Views;
using Suite.Module.Comments.Views;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;
using Suite.Module.DataLogger.Views;
using Suite.Module.ExperimentSettings.Views;
using Suite.Module.LiveData.Views;
using Suite.Module.Motors.Views;
using Suite.Module.ProjectExplorer.Views;
using Suite.Module.Sensors.Views;
using Suite.Module.Profiling.Views;
using Suite.Module.RateExperiment.Views;
using Suite.Module.SlopeExperiment.Views;

namespace Suite.Application.Common {
	/// <summary>
	/// Resolves the view for a ModuleType from DependencyResolver, passing the application context.
	/// </summary>
	public class ModuleLoader {
		/// <summary>
		/// Read once in the constructor and passed to every resolver call; if the infrastructure's
		/// AppContext property later returns a different object, this loader keeps using the one
		/// read here.
		/// </summary>
		private readonly object _context;

		public ModuleLoader( IAppInfrastructure appInfrastructure ) {
			// appInfrastructure is dereferenced here, so passing null throws at construction
			// rather than on the first GetContent call.
			_context = appInfrastructure.AppContext;
		}

		/// <summary>
		/// The return type is object because the cases yield many unrelated view types, plus a
		/// plain ItemsControl for RateExperiment, so callers must assign or cast it themselves.
		/// </summary>
		public object GetContent( ModuleType type ) {
			// Types without a case, such as Instruments, leave this null, so callers get null
			// content.
			object content = null;

			switch ( type ) {
				case ModuleType.Calibration:
					// Several modules expose a view named MainView, so the fully qualified type
					// names decide which module's view is resolved in these cases.
					content = DependencyResolver.Instance.Get<Suite.Module.Calibration.Views.MainView>( _context );
					break;
				case ModuleType.Comments:
					content = DependencyResolver.Instance.Get<Suite.Module.Comments.Views.MainView>( _context );
					break;
				case ModuleType.CommonExperimentSettings:
					content = DependencyResolver.Instance.Get<ExperimentSettingsView>( _context );
					break;
				case ModuleType.CommonMenu:
					content = DependencyResolver.Instance.Get<MenuView>( _context );
					break;
				case ModuleType.CommonRegisterLicense:
					content = DependencyResolver.Instance.Get<RegisterLicenseWindow>( _context );
					break;
				// The three sensors-and-motors cases differ only in the sensor view:
				// SingleSelectView, MultiAllSelectView or MultiSelectView. The view model is read
				// from view.DataContext, so the resolved view must already carry its
				// SensorsMotorsViewModel.
				case ModuleType.CommonSensorsMotors: {
					var view = DependencyResolver.Instance.Get<SensorsMotorsView>( _context );
					// A direct cast, so a DataContext of another type throws InvalidCastException
					// here; a null DataContext gives a null viewModel and the next assignment
					// throws.
					var viewModel = ( SensorsMotorsViewModel )view.DataContext;

					// The sensor slot gets the single-select view; this is the only line that
					// differs from the two composite cases below.
					viewModel.SensorsContent = DependencyResolver.Instance.Get<SingleSelectView>( _context );

					// Each axis gets its own PositioningView instance. Its axis is set before the
					// view is handed to the view model.
					var motorXPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorXPositioning.MotorAxis = MotorAxis.X;
					viewModel.MotorXContent = motorXPositioning;

					var motorYPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorYPositioning.MotorAxis = MotorAxis.Y;
					viewModel.MotorYContent = motorYPositioning;

					var motorZPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorZPositioning.MotorAxis = MotorAxis.Z;
					viewModel.MotorZContent = motorZPositioning;

					// Called only after the sensor slot and all three motor slots have been
					// filled.
					viewModel.VerifyControls();

					// The composite view is returned, not its view model; the filled slots reach
					// the screen through the view's DataContext.
					content = view;
					break;
				}

				// Same assembly as CommonSensorsMotors, with MultiAllSelectView in the sensor
				// slot.
				case ModuleType.CommonMultiAllSensorsMotors: {
					var view = DependencyResolver.Instance.Get<SensorsMotorsView>( _context );
					var viewModel = ( SensorsMotorsViewModel )view.DataContext;

					viewModel.SensorsContent = DependencyResolver.Instance.Get<MultiAllSelectView>( _context );

					var motorXPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorXPositioning.MotorAxis = MotorAxis.X;
					viewModel.MotorXContent = motorXPositioning;

					var motorYPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorYPositioning.MotorAxis = MotorAxis.Y;
					viewModel.MotorYContent = motorYPositioning;

					var motorZPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorZPositioning.MotorAxis = MotorAxis.Z;
					viewModel.MotorZContent = motorZPositioning;

					viewModel.VerifyControls();

					content = view;
					break;
				}

				// Same assembly again, with MultiSelectView in the sensor slot.
				case ModuleType.CommonMultiSensorsMotors: {
					var view = DependencyResolver.Instance.Get<SensorsMotorsView>( _context );
					var viewModel = ( SensorsMotorsViewModel )view.DataContext;

					viewModel.SensorsContent = DependencyResolver.Instance.Get<MultiSelectView>( _context );

					var motorXPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorXPositioning.MotorAxis = MotorAxis.X;
					viewModel.MotorXContent = motorXPositioning;

					var motorYPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorYPositioning.MotorAxis = MotorAxis.Y;
					viewModel.MotorYContent = motorYPositioning;

					var motorZPositioning = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorZPositioning.MotorAxis = MotorAxis.Z;
					viewModel.MotorZContent = motorZPositioning;

					viewModel.VerifyControls();

					content = view;
					break;
				}

				case ModuleType.ExperimentSettingsRate:
					content = DependencyResolver.Instance.Get<RateExperimentSettings>( _context );
					break;
				case ModuleType.LiveData:
					content = DependencyResolver.Instance.Get<Suite.Module.LiveData.Views.MainView>( _context );
					break;

				// A standalone positioning view for one axis, separate from the ones embedded in
				// the sensors-and-motors view.
				case ModuleType.MotorXPositioning: {
					var motorFlowRateView = DependencyResolver.Instance.Get<PositioningView>( _context );
					// MotorAxis is set before the view is returned, so the caller always receives
					// the view already tied to axis X.
					motorFlowRateView.MotorAxis = MotorAxis.X;
					content = motorFlowRateView;
					break;
				}

				case ModuleType.MotorYPositioning: {
					// As the X case, for axis Y.
					var motorFlowRateView = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorFlowRateView.MotorAxis = MotorAxis.Y;
					content = motorFlowRateView;
					break;
				}

				case ModuleType.MotorZPositioning: {
					// As the X case, for axis Z.
					var motorFlowRateView = DependencyResolver.Instance.Get<PositioningView>( _context );
					motorFlowRateView.MotorAxis = MotorAxis.Z;
					content = motorFlowRateView;
					break;
				}
				case ModuleType.ProjectExplorer:
					content = DependencyResolver.Instance.Get<Suite.Module.ProjectExplorer.Views.MainView>( _context );
					break;
				case ModuleType.SensorsSingle:
					// The same sensor view used inside the composite, returned on its own without
					// a SensorsMotorsView or motor slots, so VerifyControls is not called.
					content = DependencyResolver.Instance.Get<SingleSelectView>( _context );
					break;

				case ModuleType.SensorsMultiple:
					// Standalone multi-select sensor view, likewise without the composite view
					// model around it.
					content = DependencyResolver.Instance.Get<MultiSelectView>( _context );
					break;

				case ModuleType.LoggerExperiment:
					content = DependencyResolver.Instance.Get<Suite.Module.DataLogger.Views.MainView>( _context );
					break;
				case ModuleType.SlopeExperiment:
					content = DependencyResolver.Instance.Get<SlopeExperimentsView>( _context );
					break;
				case ModuleType.ProfilingExperiment:
					content = DependencyResolver.Instance.Get<ProfilingView>( _context );
					break;
				case ModuleType.MotorSettingsView:
					content = DependencyResolver.Instance.Get<Suite.Module.Profiling.Views.MotorSettingsView>( _context );
					break;
				case ModuleType.VisualizeView:
					content = DependencyResolver.Instance.Get<VisualizeView>( _context );
					break;
				case ModuleType.ActivityView:
					content = DependencyResolver.Instance.Get<ActivityView>( _context );
					break;
				// The coordinator's chamber views, in the order of the configuration, each in an equal
				// cell; the coordinator is a singleton, so a second open shows the same chambers.
				case ModuleType.RateExperiment:
					// The items panel is built in code with FrameworkElementFactory rather than
					// taken from a resource, and the chamber views become the items directly; WPF
					// uses UI elements given as items as their own containers, so each chamber
					// view is placed straight into the UniformGrid.
					content = new ItemsControl {
						ItemsPanel = new ItemsPanelTemplate( new FrameworkElementFactory( typeof( UniformGrid ) ) ),
						ItemsSource = DependencyResolver.Instance.Get<Suite.Module.RateExperiment.Models.IRateExperiment>( _context ).ChamberViews
					};
					break;
				case ModuleType.RatesWithin:
					content = DependencyResolver.Instance.Get<RatesWithinView>( _context );
					break;
				case ModuleType.RatesBetween:
					content = DependencyResolver.Instance.Get<RatesBetweenView>( _context );
					break;

				case ModuleType.RateVSConcentration:
					content = DependencyResolver.Instance.Get<RateVSConcentration>( _context );
					break;
				case ModuleType.Analyzer:
					content = DependencyResolver.Instance.Get<StoxAnalyzeView>( _context );
					break;
			}

			// Every case assigns content and breaks, so all paths end at this single return;
			// nothing is cached, and each call resolves again through DependencyResolver.
			return content;
		}
	}
}
