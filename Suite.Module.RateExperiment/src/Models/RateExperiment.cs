/*
 * Coordinates the chambers of a rate experiment and its three comparison view models. For each
 * chamber in the configuration it resolves a ChamberView, takes its ChamberViewModel, and
 * subscribes to that chamber's ChamberMeasured event. Each such event refreshes all comparison
 * charts. A loaded experiment loads each chamber and fills the charts at once; a started one
 * creates each chamber for logging. The handlers are detached when the experiment closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Suite.Infrastructure;
using Enums = Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Module.RateExperiment.Views;

namespace Suite.Module.RateExperiment.Models
{
    public class RateExperiment : IRateExperiment
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IRateExperimentService _service;
        private RatesWithinViewModel _ratesWithin;
        private RatesBetweenViewModel _ratesBetween;
        private RateVSConcentrationViewModel _rateVSConcentration;

        /// <summary>
        /// Only the constructor with view models builds chambers and listens for the experiment
        /// starting. This one subscribes only to the close event.
        /// </summary>
        public RateExperiment(IAppInfrastructure appInfrastructure, IRateExperimentService service)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
            Chambers = new List<ChamberViewModel>();
            ChamberConfigurations = new List<ChamberSettings>();
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
        }

        /// <summary>
        /// The coordinator made when the module is opened: a chamber (view and view model) for
        /// each chamber of the experiment's configuration, loaded when the experiment is, and the
        /// three comparison view models it refreshes whenever a chamber has been measured.
        /// </summary>
        public RateExperiment(IAppInfrastructure appInfrastructure, IRateExperimentService service, RatesWithinViewModel ratesWithin,
            RatesBetweenViewModel ratesBetween, RateVSConcentrationViewModel rateVSConcentration)
            : this(appInfrastructure, service)
        {
            ExperimentConfiguration = appInfrastructure.ExperimentConfiguration;
            CreateChambers();
            _appInfrastructure.ExperimentStarted += AppInfrastructureOnExperimentStarted;
            // In a loaded experiment the rate-versus-concentration refresh reads the other two
            // view models' Measurements, so it is set last.
            SetRatesWithin(ratesWithin);
            SetRatesBetween(ratesBetween);
            SetRateVSConcentration(rateVSConcentration);
        }

        /// <summary>
        /// The chambers' views, in the order of the configuration, for the experiment pane.
        /// </summary>
        public IList<ChamberView> ChamberViews { get; } = new ObservableCollection<ChamberView>();

        /// <summary>
        /// Replaces ChamberConfigurations with the configuration's chambers. The view model each
        /// view adds becomes the last entry of Chambers and receives its settings before it is
        /// loaded or created. In any other mode it is neither.
        /// </summary>
        private void CreateChambers()
        {
            ChamberConfigurations = ((RateExperimentConfiguration)ExperimentConfiguration).Chambers.ToList();
            foreach (var chamber in ChamberConfigurations)
            {
                ChamberViews.Add(CreateChamber());
                Chambers[Chambers.Count - 1].Chamber = chamber;
                if (_appInfrastructure.AppMode == Enums.AppMode.Loaded)
                    Chambers[Chambers.Count - 1].Load();
                else if (_appInfrastructure.AppMode == Enums.AppMode.Started)
                    Chambers[Chambers.Count - 1].CreateChamber();
            }
        }

        /// <summary>
        /// A new experiment's chambers are made again when it starts, from the set-up as it was typed,
        /// since a chamber samples only when it is made in a started experiment; each is stored then,
        /// so its measurements carry its id.
        /// </summary>
        private void AppInfrastructureOnExperimentStarted(object sender, EventArgs eventArgs)
        {
            // Old chambers are unsubscribed before the lists are cleared, so the discarded
            // chambers no longer trigger chart refreshes.
            foreach (var chamber in Chambers)
            {
                chamber.ChamberMeasured -= ChamberOnChamberMeasured;
            }
            Chambers.Clear();
            ChamberViews.Clear();
            CreateChambers();
        }

        public RatesWithinViewModel RatesWithin => _ratesWithin;

        public RatesBetweenViewModel RatesBetween => _ratesBetween;

        public RateVSConcentrationViewModel RateVSConcentration => _rateVSConcentration;

        /// <summary>
        /// Detaches itself as well, so it runs once per experiment. Afterwards the chamber list and
        /// the view models are released.
        /// </summary>
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            _appInfrastructure.CloseExperiment -= AppInfrastructureOnCloseExperiment;
            _appInfrastructure.ExperimentStarted -= AppInfrastructureOnExperimentStarted;
            foreach (var chamber in Chambers)
            {
                chamber.ChamberMeasured -= ChamberOnChamberMeasured;
            }
            Chambers = null;
            _ratesWithin = null;
            _ratesBetween = null;
            _rateVSConcentration = null;
        }

        public IExperimentConfiguration ExperimentConfiguration { get; set; }
        public IList<ChamberViewModel> Chambers { get; set; }
        public List<ChamberSettings> ChamberConfigurations { get; set; }

        /// <summary>
        /// Resolves the view in the app context and uses its DataContext as the chamber view model.
        /// That model is subscribed and appended to Chambers before the view is returned.
        /// </summary>
        public ChamberView CreateChamber()
        {
            var chamberView = (ChamberView)DependencyResolver.Instance.Get<ChamberView>(_appInfrastructure.AppContext);
            var chamberViewModel = (ChamberViewModel)chamberView.DataContext;
            chamberViewModel.ChamberMeasured += ChamberOnChamberMeasured;
            Chambers.Add(chamberViewModel);
            return chamberView;
        }

        #region Charts

        /// <summary>
        /// The view model is stored in every mode but filled at once only for a loaded experiment.
        /// </summary>
        public void SetRatesWithin(RatesWithinViewModel rates)
        {
            _ratesWithin = rates;
            if (_appInfrastructure.AppMode == Enums.AppMode.Loaded)
            {
                _ratesWithin.Refresh(Chambers, ChamberConfigurations);
            }
        }

        public void SetRateVSConcentration(RateVSConcentrationViewModel rateVSConcentration)
        {
            _rateVSConcentration = rateVSConcentration;
            if (_appInfrastructure.AppMode == Enums.AppMode.Loaded)
            {
                _rateVSConcentration.Refresh(Chambers, _ratesWithin.Measurements, _ratesBetween.Measurements);
            }
        }

        public void SetRatesBetween(RatesBetweenViewModel rates)
        {
            _ratesBetween = rates;
            if (_appInfrastructure.AppMode == Enums.AppMode.Loaded)
            {
                _ratesBetween.Refresh(Chambers, ChamberConfigurations);
            }
        }

        private void ChamberOnChamberMeasured(object sender, EventArgs e)
        {
            UpdateAllCharts();
        }

        public void UpdateAllCharts()
        {
            _ratesWithin?.Refresh(Chambers, ChamberConfigurations);
            _ratesBetween?.Refresh(Chambers, ChamberConfigurations);
            // The third chart reads Measurements from _ratesWithin and _ratesBetween, so it is
            // refreshed only once both of those charts are set.
            if (_ratesWithin != null && _ratesBetween != null)
            {
                _rateVSConcentration?.Refresh(Chambers, _ratesWithin.Measurements, _ratesBetween.Measurements);
            }
        }

        #endregion

        /// <summary>
        /// Does nothing: loading of chambers happens in CreateChambers.
        /// </summary>
        public void Load()
        {
        }
    }

}
