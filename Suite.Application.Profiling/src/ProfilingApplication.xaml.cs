/*
 * Sets up the Profiling window. The constructor loads the XAML, sets the injected ProfileViewModel
 * as the data context and then passes the menu, docking host and pane group to Open. The overrides
 * pair each docking pane with the module type it shows: common experiment settings for setup, plus
 * the experiment, sensor, motor, project, visualization, activity, calibration, live data and
 * comment panes.
 */
using Suite.Application.Common;
using Suite.Application.Common.Enums;
using Suite.Application.Profiling.ViewModels;
using Suite.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Suite.Application.Profiling
{
    /// <summary>
    /// The Profiling application's window, which ApplicationModel resolves to start a Profiling experiment.
    /// </summary>
    public partial class ProfilingApplication
    {
        public ProfilingApplication(IAppInfrastructure appInfrastructure, ProfileViewModel viewModel)
            : base(appInfrastructure)
        {
            InitializeComponent();
            // The view model is set as DataContext after the XAML loads and before Open, so the
            // window's bindings can already use it when the panes open.
            DataContext = viewModel;
            Open(menu, docking, paneGroup);
        }

        protected override KeyValuePair<Enum, ModuleType> SetUpPane => Pane(DockingPaneType.instrumentsPane, ModuleType.CommonExperimentSettings);

        /// <summary>
        /// Includes separate positioning panes for the X, Y and Z motors and one for motor
        /// settings.
        /// </summary>
        protected override IEnumerable<KeyValuePair<Enum, ModuleType>> ExperimentPanes => new[]
        {
            Pane(DockingPaneType.experimentPane, ModuleType.ProfilingExperiment),
            Pane(DockingPaneType.sensorsPane, ModuleType.SensorsMultiple),
            Pane(DockingPaneType.motorXPositionPane, ModuleType.MotorXPositioning),
            Pane(DockingPaneType.motorYPositionPane, ModuleType.MotorYPositioning),
            Pane(DockingPaneType.motorZPositionPane, ModuleType.MotorZPositioning),
            Pane(DockingPaneType.motorSettingsPane, ModuleType.MotorSettingsView),
            Pane(DockingPaneType.projectExplorerPane, ModuleType.ProjectExplorer),
            Pane(DockingPaneType.visualizePane, ModuleType.VisualizeView),
            Pane(DockingPaneType.activityPane, ModuleType.ActivityView),
            Pane(DockingPaneType.calibrationPane, ModuleType.Calibration),
            Pane(DockingPaneType.liveDataPane, ModuleType.LiveData),
            Pane(DockingPaneType.commentsPane, ModuleType.Comments),
        };
    }
}
