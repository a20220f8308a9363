/*
 * Declares the contract for reading the chamber settings stored for one experiment and for
 * deleting a single chamber. RateApplicationService implements it against the experiment database.
 */
#region Using Directives

using System.Collections.Generic;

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
  public interface IRateApplicationService
  {
    
    IList<ChamberSettings> LoadExperimentConfiguration(long experimentId);

    void DeleteChambers(ChamberSettings chamberSetting);
  }


}
