/*
 * Sets up the Rate window. The constructor loads the XAML, sets the injected RateViewModel as the
 * data context and then passes the menu, docking host and pane group to Open. The overrides pair
 * each docking pane with the module type it shows.
 */
using Suite.Application.Common;
using Suite.Application.Common.Enums;
using Suite.Application.Rate.ViewModels;
using Suite.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Suite.Application.Rate
{
    /// <summary>
    /// The Rate application's window, which ApplicationModel resolves to start a Rate experiment.
    /// </summary>
    public partial class RateApplication
    {
        public RateApplication(IAppInfrastructure appInfrastructure, RateViewModel viewModel)
            : base(appInfrastructure)
        {
            InitializeComponent();
            DataContext = viewModel;
            Open(menu, docking, paneGroup);
        }

        /// <summary>
        /// The setup pane here shows ExperimentSettingsRate, while the other windows in this set
        /// use CommonExperimentSettings.
        /// </summary>
        protected override KeyValuePair<Enum, ModuleType> SetUpPane => Pane(DockingPaneType.instrumentsPane, ModuleType.ExperimentSettingsRate);

        /// <summary>
        /// Besides the common panes, adds three rate analysis views: rates within, rates between,
        /// and rate versus concentration.
        /// </summary>
        protected override IEnumerable<KeyValuePair<Enum, ModuleType>> ExperimentPanes => new[]
        {
            Pane(DockingPaneType.experimentPane, ModuleType.RateExperiment),
            Pane(DockingPaneType.sensorsPane, ModuleType.SensorsMultiple),
            Pane(DockingPaneType.calibrationPane, ModuleType.Calibration),
            Pane(DockingPaneType.liveDataPane, ModuleType.LiveData),
            Pane(DockingPaneType.ratesWithinPane, ModuleType.RatesWithin),
            Pane(DockingPaneType.ratesBetweenPane, ModuleType.RatesBetween),
            Pane(DockingPaneType.rateVSConcentrationPane, ModuleType.RateVSConcentration),
            Pane(DockingPaneType.commentsPane, ModuleType.Comments),
        };
    }
}
