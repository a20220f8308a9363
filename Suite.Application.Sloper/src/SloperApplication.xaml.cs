/*
 * Sets up the Sloper window. The constructor loads the XAML and passes the menu, docking host and
 * pane group to Open. The overrides pair each docking pane with the module type it shows, with
 * SlopeExperiment as the experiment module.
 */
using Suite.Application.Common;
using Suite.Application.Common.Enums;
using Suite.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Suite.Application.Sloper
{
    /// <summary>
    /// The Sloper application's window, which ApplicationModel resolves to start a Photo experiment.
    /// </summary>
    public partial class SloperApplication
    {
        public SloperApplication(IAppInfrastructure appInfrastructure)
            : base(appInfrastructure)
        {
            InitializeComponent();
            // Open runs last, once InitializeComponent has created menu, docking and paneGroup.
            Open(menu, docking, paneGroup);
        }

        protected override KeyValuePair<Enum, ModuleType> SetUpPane => Pane(DockingPaneType.instrumentsPane, ModuleType.CommonExperimentSettings);

        protected override IEnumerable<KeyValuePair<Enum, ModuleType>> ExperimentPanes => new[]
        {
            Pane(DockingPaneType.experimentPane, ModuleType.SlopeExperiment),
            Pane(DockingPaneType.sensorsPane, ModuleType.CommonSensorsMotors),
            Pane(DockingPaneType.projectExplorerPane, ModuleType.ProjectExplorer),
            Pane(DockingPaneType.calibrationPane, ModuleType.Calibration),
            Pane(DockingPaneType.liveDataPane, ModuleType.LiveData),
            Pane(DockingPaneType.commentsPane, ModuleType.Comments),
        };
    }
}
