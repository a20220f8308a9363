/*
 * Reads and deletes rate chamber records in the experiment database, opening a new context on the
 * shared connection string for each call and disposing it before returning. Loading maps every
 * chamber row of one experiment to a ChamberSettings object. Deleting looks up one row by its Id
 * and saves the removal.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Suite.Infrastructure;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Module.ExperimentSettings.Models;
using Suite.ServiceAgent;
using log4net;

using static System.Reflection.MethodBase;
using Application = System.Windows.Application;

#endregion

namespace Suite.Application.Rate.Services
{
  public class RateApplicationService : IRateApplicationService
  {
    private static readonly ILog Log = LogManager.GetLogger(GetCurrentMethod().DeclaringType);

    public IList<ChamberSettings> LoadExperimentConfiguration(long experimentId)
    {
      IList<ChamberSettings> chamberSettingsList = new List<ChamberSettings>();
      using (var context = new ExperimentDB(SuiteConnection.ConnectionString))
      {
        // An experiment with no chamber rows yields an empty list, not null.
        var rateChambers = context.RateChambers.Where(rcs => rcs.ExperimentId == experimentId).ToList();
        foreach (var rateChamber in rateChambers)
        {
          // ChamberNr is cast to decimal and rounded to one decimal place, so a stored 2.46
          // becomes 2.5; Id, Name and Volume are copied unchanged.
          var chamberSettings = new ChamberSettings(Math.Round((decimal)rateChamber.ChamberNr, 1)) {Id = rateChamber.Id, Name = rateChamber.Name, Volume = rateChamber.Volume};
          chamberSettingsList.Add(chamberSettings);
        }
      }
      return chamberSettingsList;
    }

    public void DeleteChambers(ChamberSettings chamberSetting)
    {
      try
      {
        using (var context = new ExperimentDB(SuiteConnection.ConnectionString))
        {
          var r = context.RateChambers.Where(cha => cha.Id == chamberSetting.Id).FirstOrDefault();
          context.RateChambers.Remove(r);
          context.SaveChanges();
        }
      }
      catch (Exception e)
      {
        // Any exception is logged as a warning and swallowed, so the caller gets no sign of
        // whether the delete happened.
        Log.Warn("Could not delete ratechambers(RateApplicationService)",e);
      }
    }
  }
}
