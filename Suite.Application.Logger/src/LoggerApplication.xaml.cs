/*
 * Sets up the Logger window. After the XAML loads, the constructor passes the menu, docking host
 * and pane group to Open. The two overrides supply the setup pane and the experiment panes, each
 * as a pair of a docking pane and the module type shown in it.
 */
using Suite.Application.Common;
using Suite.Application.Common.Enums;
using Suite.Application.Logger;
using Suite.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Suite.Application.Logger.Views
{
    /// <summary>
    /// The Logger application's window, which ApplicationModel resolves to start a Logger experiment.
    /// </summary>
    public partial class LoggerApplication
    {
        public LoggerApplication(IAppInfrastructure appInfrastructure)
            : base(appInfrastructure)
        {
            // InitializeComponent must run first, because it creates the menu, docking and
            // paneGroup elements that Open receives.
            InitializeComponent();
            Open(menu, docking, paneGroup);
        }

        protected override KeyValuePair<Enum, ModuleType> SetUpPane => Pane(DockingPaneType.instrumentsPane, ModuleType.CommonExperimentSettings);

        protected override IEnumerable<KeyValuePair<Enum, ModuleType>> ExperimentPanes => new[]
        {
            Pane(DockingPaneType.experimentPane, ModuleType.LoggerExperiment),
            Pane(DockingPaneType.sensorsPane, ModuleType.CommonMultiAllSensorsMotors),
            Pane(DockingPaneType.analyzerPane, ModuleType.Analyzer),
            Pane(DockingPaneType.calibrationPane, ModuleType.Calibration),
            Pane(DockingPaneType.liveDataPane, ModuleType.LiveData),
            Pane(DockingPaneType.commentsPane, ModuleType.Comments),
        };
    }
}
