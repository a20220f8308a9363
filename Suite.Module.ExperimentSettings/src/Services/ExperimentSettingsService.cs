/*
 * Reads and deletes stored rate chambers. Each call opens its own ExperimentDB context with the
 * shared connection string and disposes it on return. Loading turns every row for an experiment
 * into a ChamberSettings, and deleting removes the row whose Id matches the given settings.
 */
namespace Suite.Module.ExperimentSettings.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using log4net;

    using Suite.Module.ExperimentSettings.Models;
    using Suite.ServiceAgent;

    using Suite.Infrastructure;

    public class ExperimentSettingsService : IExperimentSettingsService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IList<ChamberSettings> LoadExperimentConfiguration(long experimentId)
        {
            IList<ChamberSettings> chambers = new List<ChamberSettings>();

            using (var ctx = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // An experiment with no rows yields an empty list, not null.
                var rateChambers = ctx.RateChambers.Where(rcs => rcs.ExperimentId == experimentId).ToList();
                foreach (var chamber in rateChambers)
                {
                    // ChamberNr is rounded to one decimal, so 3.14 becomes 3.1. The row's Volume
                    // then replaces the constructor default of 1000.
                    var newChamber = new ChamberSettings(Math.Round((decimal)chamber.ChamberNr, 1))
                                     {
                                         Id = chamber.Id,
                                         Name = chamber.Name,
                                         Volume = chamber.Volume,
                                     };
                    chambers.Add(newChamber);
                }
            }

            return chambers;
        }

        public void DeleteChambers(ChamberSettings chamberSetting)
        {
            // Any failure in the lookup, removal or save is logged as a warning and swallowed, so
            // callers cannot tell whether the delete happened.
            try
            {

            using (var ctx = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var chamber = ctx.RateChambers.Where(cha => cha.Id == chamberSetting.Id).FirstOrDefault();
                ctx.RateChambers.Remove(chamber);
                ctx.SaveChanges();
            }

            }
            catch (Exception ex)
            {
                Log.Warn("Could not delete ratechambers(RateApplicationService)", ex);
            }
        }
    }
}
