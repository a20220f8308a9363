/*
 * Writes one profiling analysis result to an export writer as a series of section groups, each
 * built by a small exporter class. ActivityExportModel keeps the model, the two profiles and the
 * statistics it is given, and its ExportData override hands the same sink to each exporter in
 * turn. Every exporter drives the writer in one fixed order: open a group, declare its fields,
 * open a section, write one record per item with one value per declared field, then close the
 * section and the group. The selected statistic's zone number ties three groups together: it
 * filters the areas and titles both the zones group and the simulated profile group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Export.Models;
using Suite.ProfileAnalysis;

namespace Suite.Module.Profiling.Models
{
    /// <summary>
    /// Writes the analysis settings as a single record.
    /// </summary>
    internal class SettingsExporter
    {
        /// <summary>
        /// Writes exactly one record because the settings are a single set of values taken from the
        /// model.
        /// </summary>
        public void Export(ActivityModel source, IExportWriter sink)
        {
            sink.BeginSectionGroup("Settings");
            sink.DeclareField("Start depth (um)", ExportedFieldType.Decimal);
            sink.DeclareField("End depth (um)", ExportedFieldType.Decimal);
            sink.DeclareField("Max zones", ExportedFieldType.Decimal);
            sink.DeclareField("Min zone width (um)", ExportedFieldType.Decimal);
            sink.DeclareField("Boundary condition", ExportedFieldType.String);

            sink.BeginSection();
            sink.BeginRecord();

            // The values carry no field names, so the five AddField calls must keep the same count
            // and order as the five declarations above, or values land under the wrong headings.
            sink.AddField(source.StartDepth);
            sink.AddField(source.EndDepth);
            sink.AddField(source.MaxZones);
            sink.AddField(source.MinWidthZone);
            sink.AddField(source.SelectedBoundary);

            sink.EndRecord();
            sink.EndSection();
            sink.EndSectionGroup();
        }
    }

    internal class ObservedProfileExporter
    {
        /// <summary>
        /// Writes one record per entry in list order. An empty list still writes the group, both
        /// field declarations and an empty section.
        /// </summary>
        public void Export(List<MeasureData> source, IExportWriter sink)
        {
            // Concentration is written before depth, matching the order in which the fields were
            // declared.
            sink.BeginSectionGroup("Observed Profile:");
            sink.DeclareField("Obs - Concentration (µM)", ExportedFieldType.Decimal);
            sink.DeclareField("Obs - Depth (µm)", ExportedFieldType.Decimal);

            sink.BeginSection();

            foreach (MeasureData enumerator in source)
            {
                sink.BeginRecord();

                // XValue fills the concentration column and YValue fills the depth column, because
                // values are matched to declarations by position.
                sink.AddField(enumerator.XValue);
                sink.AddField(enumerator.YValue);

                sink.EndRecord();
            }

            sink.EndSection();
            sink.EndSectionGroup();
        }
    }

    internal class SimulatedProfileExporter
    {
        /// <summary>
        /// The zone number appears only in the section title.
        /// </summary>
        public void Export(List<MeasureData> source, int zoneNr, IExportWriter sink)
        {
            // The zone number only shapes the title; for example, zone 2 gives "Simulated profile,
            // 2". The list itself is not filtered here.
            sink.BeginSectionGroup(string.Format("Simulated profile, {0}", zoneNr));
            sink.DeclareField("Sim - Concentration (uM)", ExportedFieldType.Decimal);
            sink.DeclareField("Sim - Depth (um)", ExportedFieldType.Decimal);

            sink.BeginSection();

            foreach (MeasureData enumerator in source)
            {
                sink.BeginRecord();

                // Same X-then-Y order as the observed profile, so the two groups line up column
                // for column.
                sink.AddField(enumerator.XValue);
                sink.AddField(enumerator.YValue);

                sink.EndRecord();
            }

            sink.EndSection();
            sink.EndSectionGroup();
        }
    }

    internal class ZoneExporter
    {
        /// <summary>
        /// Each record holds the zone's start (Y1), end (Y3) and activity (X3).
        /// </summary>
        public void Export(IEnumerable<AreaData> source, int zoneNr, IExportWriter sink)
        {
            // For zone 3 the title reads "Zones, 3".
            sink.BeginSectionGroup(string.Format("Zones, {0}", zoneNr));
            sink.DeclareField("Start", ExportedFieldType.Decimal);
            sink.DeclareField("End", ExportedFieldType.Decimal);
            sink.DeclareField("Activity (nmol cm-3 s-1)", ExportedFieldType.Decimal);

            sink.BeginSection();

            // The source can be a deferred Where query from ExportData, which is then evaluated as
            // this loop runs. If no area matches, no records are written, but the headers still
            // are.
            foreach (AreaData enumerator in source)
            {
                sink.BeginRecord();

                sink.AddField(enumerator.Y1);
                sink.AddField(enumerator.Y3);
                sink.AddField(enumerator.X3);

                sink.EndRecord();
            }

            sink.EndSection();
            sink.EndSectionGroup();
        }
    }

    internal class StatisticsExporter
    {
        /// <summary>
        /// The source model is not used here. Only the given statistics are written.
        /// </summary>
        public void Export(ActivityModel source, ObservableCollection<Statistic> statistics, IExportWriter sink)
        {
            sink.BeginSectionGroup("Statistics");
            sink.DeclareField("Zone", ExportedFieldType.Decimal);
            sink.DeclareField("SSE", ExportedFieldType.Decimal);
            sink.DeclareField("P-Value", ExportedFieldType.Decimal);
            sink.DeclareField("Top Concentration (umol/L)", ExportedFieldType.Decimal);
            sink.DeclareField("Bottom Concentration (umol/L)", ExportedFieldType.Decimal);
            sink.DeclareField("Top Flux (nmol cm-2 s-1)", ExportedFieldType.Decimal);
            sink.DeclareField("Bottom Flux (nmol cm-2 s-1)", ExportedFieldType.Decimal);
            sink.DeclareField("Integrated pod (nmol cm-2 s-1)", ExportedFieldType.Decimal);

            sink.BeginSection();

            // Writes one record per statistic in collection order, covering all zones and not just
            // the selected one. Each record has eight values, matching the eight declarations by
            // position.
            foreach (Statistic enumerator in statistics)
            {
                sink.BeginRecord();

                sink.AddField(enumerator.Zone);
                sink.AddField(enumerator.Sse);
                sink.AddField(enumerator.PValue);
                sink.AddField(enumerator.TopConcentration);
                sink.AddField(enumerator.BottomConcentration);
                sink.AddField(enumerator.TopFlux);
                sink.AddField(enumerator.BottomFlux);
                sink.AddField(enumerator.IntegratedPod);

                sink.EndRecord();
            }

            sink.EndSection();
            sink.EndSectionGroup();
        }
    }

    /// <summary>
    /// Exports one analysis result: statistics, the areas and simulated profile of the selected
    /// zone, the settings and the observed profile.
    /// </summary>
    internal class ActivityExportModel : AExportModel
    {
        /// <summary>
        /// Every field is read only when ExportData runs, not at construction.
        /// </summary>
        private readonly ActivityModel _model;
        private readonly Statistic _selectedStatistics;
        private readonly List<MeasureData> _observedProfile;
        private readonly List<MeasureData> _simulatedProfile;
        private ObservableCollection<Statistic> _statistics;

        /// <summary>
        /// Stores the given references without copying them or checking for null, so changes made
        /// to these lists after construction appear in the export.
        /// </summary>
        public ActivityExportModel(ActivityModel model, List<MeasureData> simulatedProfile, List<MeasureData> observedProfile, Statistic selectedStatistic, ObservableCollection<Statistic> Statistic, IAppInfrastructure appInfrastructure)
            : base(appInfrastructure)
        {
            _model = model;
            _statistics = Statistic;
            _selectedStatistics = selectedStatistic;
            _simulatedProfile = simulatedProfile;
            _observedProfile = observedProfile;
        }

        /// <summary>
        /// The sections are written in this order, and the output keeps it.
        /// </summary>
        protected override void ExportData(IExportWriter sink)
        {
            // Statistics for every zone come first. The later groups narrow to the selected zone.
            var statisticsExporter = new StatisticsExporter();
            statisticsExporter.Export(_model, _statistics, sink);

            // The selected statistic's Zone is read three times below: once in the filter and once
            // for each of the two titles.
            var zoneExporter = new ZoneExporter();
            // Only the areas whose zone matches the selected statistic are exported. A null
            // selected statistic throws here.
            zoneExporter.Export(_model.AllAreas.Where(a => a.Zone == _selectedStatistics.Zone), _selectedStatistics.Zone, sink);

            // Settings sit between the zone-specific groups and the profiles. They do not depend
            // on the selected statistic.
            var settingsExporter = new SettingsExporter();
            settingsExporter.Export(_model, sink);

            var observedProfileExporter = new ObservedProfileExporter();
            // The observed profile is written as passed in, with no zone filtering.
            observedProfileExporter.Export(_observedProfile, sink);

            var simulatedProfileExporter = new SimulatedProfileExporter();
            // The simulated list is exported whole. The zone number only labels it, so matching
            // the list to that zone is left to whoever constructs this model.
            simulatedProfileExporter.Export(_simulatedProfile, _selectedStatistics.Zone, sink);
        }
    }
}
