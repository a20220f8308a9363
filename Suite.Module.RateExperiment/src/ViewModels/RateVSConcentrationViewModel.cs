/*
 * Builds the data for a rate-versus-concentration chart from within-chamber and between-chamber
 * rate rows, with one colored entry per visible chamber. Refresh stores the latest rate lists. On
 * its first call only, it also builds the chamber list, gives each chamber a color by its
 * position, and subscribes to each chamber's visibility change. UpdateChart then rebuilds both
 * point collections from the stored rows, keeping only rows whose chamber is in the list and
 * visible, and raises UpdateChartChanged so a listener can redraw. Toggling a chamber's IsVisible
 * re-runs UpdateChart through the same path.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;
using log4net;
using Suite.Device.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Models;
using Suite.Utilities;
using Suite.Module.Common.ViewModels;

namespace Suite.Module.RateExperiment.ViewModels
{
    using System.Collections.Generic;

    public class RateVSConcentrationViewModel : ViewModelBase
    {

        protected IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Set by the first Refresh; once it is true, later calls keep the existing chamber list
        /// and ignore the chambers passed in.
        /// </summary>
        private bool IsInitialized;

        public RateVSConcentrationViewModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
            ChamberCollection = new ObservableCollection<ChamberInformation>();
            RateWithinVSConcentrationCollection = new ObservableCollection<RateVSConcentration>();
            RateBetweenVSConcentrationCollection = new ObservableCollection<RateVSConcentration>();
        }

        /// <summary>
        /// Per-chamber legend entry: a display name, the number used to match rate rows, a series
        /// color, and a visibility flag whose changes drive chart rebuilds.
        /// </summary>
        public class ChamberInformation
        {
            private bool _isVisible;
            public string ChamberName { get; set; }
            public decimal ChamberNumber { get; set; }
            public Brush Color { get; set; }

            public bool IsVisible
            {
                get { return _isVisible; }
                // Raises ChamberCheckboxChanged on every assignment, even when the value does not
                // change, so setting true twice rebuilds the chart twice.
                set
                {
                    _isVisible = value;
                    if (null != ChamberCheckboxChanged)
                        ChamberCheckboxChanged(this, null);
                }
            }

            public event EventHandler ChamberCheckboxChanged;
        }



        public IList<ChamberInformation> ChamberCollection { get; set; }
        public ObservableCollection<RateVSConcentration> RateWithinVSConcentrationCollection;
        public ObservableCollection<RateVSConcentration> RateBetweenVSConcentrationCollection;
        /// <summary>
        /// Hold the lists from the last Refresh; UpdateChart reads them directly, so Refresh has to
        /// run before it.
        /// </summary>
        private IList<MeasurementData> RatesWithin { get; set; }
        private IList<MeasurementBetweenData> RatesBetween { get; set; }
        public event EventHandler UpdateChartChanged;

        public void Refresh(IList<ChamberViewModel> chambers, IList<MeasurementData> ratesWithinData,
            IList<MeasurementBetweenData> ratesBetweenData)
        {
            RatesWithin = ratesWithinData;
            RatesBetween = ratesBetweenData;
            if (!IsInitialized)
            {
                // Colors follow the chamber's position in the list, starting at 1: the third
                // chamber gets Helper.GetSensorColor(3) whatever its chamber number.
                int count = 1;
                foreach (var chamber in chambers)
                {
                    var chamberInformation = new ChamberInformation();
                    // Set before the handler is attached below, so building the list raises no
                    // chart update per chamber; a single UpdateChart runs after the loop.
                    chamberInformation.IsVisible = true;
                    chamberInformation.ChamberName = chamber.ChamberName;
                    chamberInformation.ChamberNumber = chamber.ChamberNumber;
                    chamberInformation.Color  = Helper.GetSensorColor(count);
                    ChamberCollection.Add(chamberInformation);
                    chamberInformation.ChamberCheckboxChanged += OnChamberCheckboxChanged;
                    count++;
                }
                IsInitialized = true;
                UpdateChart();
            }
            else
            {
                UpdateChart();
            }
        }

        private void OnChamberCheckboxChanged(object sender, EventArgs eventArgs)
        {
            UpdateChart();
        }

        public void UpdateChart()
        {
            RateWithinVSConcentrationCollection.Clear();
            RateBetweenVSConcentrationCollection.Clear();
            
                // Each within row is checked against every listed chamber; a row whose chamber
                // number is absent or hidden adds nothing, and a chamber number listed twice adds
                // the row twice.
                foreach (var ratesWithin in RatesWithin)
                {
                    foreach (var chamberInformation in ChamberCollection)
                    {
                        if (chamberInformation.IsVisible &&  chamberInformation.ChamberNumber == ratesWithin.ChamberNumber)
                        {
                            var rateVsConcentration = new RateVSConcentration();
                            rateVsConcentration.ChamberName = chamberInformation.ChamberName;
                            rateVsConcentration.Rate = ratesWithin.RateWithin;
                            rateVsConcentration.AverageConcentration = ratesWithin.AverageConc;
                            rateVsConcentration.Color = chamberInformation.Color;
                            RateWithinVSConcentrationCollection.Add(rateVsConcentration);
                        }
                    }
                }
            
                foreach (var ratesBetween in RatesBetween)
                {
                    foreach (var chamberInformation in ChamberCollection)
                    {
                        if (chamberInformation.IsVisible && ratesBetween.Chamber.Number == chamberInformation.ChamberNumber)
                        {
                            var rateVsConcentration = new RateVSConcentration();
                            rateVsConcentration.ChamberName = chamberInformation.ChamberName;
                            rateVsConcentration.Rate = ratesBetween.Rate;
                            // Between rows are plotted against their midtime concentration, stored
                            // in the same AverageConcentration field that within rows fill from
                            // AverageConc, so both series share one point type.
                            rateVsConcentration.AverageConcentration = ratesBetween.MidtimeConc;
                            rateVsConcentration.Color = chamberInformation.Color;
                            RateBetweenVSConcentrationCollection.Add(rateVsConcentration);
                        }
                    }
                }
            


            // Raised once, after both collections are rebuilt, so a listener sees the within and
            // between points together.
            if (null != UpdateChartChanged)
                UpdateChartChanged(this, null);
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
