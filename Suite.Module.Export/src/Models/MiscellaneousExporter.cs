/*
 * Writes a Miscellaneous section group with one record holding the product version, database
 * version, application title and the experiment settings' creation time.
 */
using System;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.ServiceAgent;

namespace Suite.Module.Export.Models
{
    public class MiscellaneousExporter
    {
        public void Export(IAppInfrastructure appInfrastructure, IExportWriter sink)
        {
            sink.BeginSectionGroup("Miscellaneous");
            var dbUpdater = new DatabaseUpdater(SuiteConnection.CommonDbPath);
            // Fields are declared before BeginSection, and their order sets the order the AddField
            // calls below must follow.
            sink.DeclareField("Product version", ExportedFieldType.String);
            sink.DeclareField("Database version", ExportedFieldType.String);
            sink.DeclareField("Filename", ExportedFieldType.String);
            sink.DeclareField("Export date (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);

            sink.BeginSection();
            sink.BeginRecord();
            // Add one value per declared field, in declaration order; a missing or extra value
            // shifts the rest of the record.
            sink.AddField(HardwareHelpers.GetVersionNumber(true));
            sink.AddField(dbUpdater.GetFullDbVersion());
            sink.AddField(appInfrastructure.GetApplicationTitle());
            sink.AddField(appInfrastructure.ExperimentSettings.Created);

            sink.EndRecord();
            sink.EndSection();
            sink.EndSectionGroup();
        }
    }
}
