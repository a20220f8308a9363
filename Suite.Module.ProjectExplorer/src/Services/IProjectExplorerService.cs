/*
 * The explorer model uses this contract to build its top-level nodes for one experiment id. There
 * is one method per experiment type, and the photo variant also receives the app infrastructure.
 */
using System.Collections.Generic;
using Suite.Module.ProjectExplorer.Models;
using Suite.Module.ProjectExplorer.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure;

namespace Suite.Module.ProjectExplorer.Services
{
    public interface IProjectExplorerService
    {
        IList<ProjectItem> LoadSloperExperiments(long experimentId, IAppInfrastructure appInfrastructure);
        IList<ProjectItem> LoadLoggers(long experimentId);
        IList<ProjectItem> LoadProfileExperiments(long experimentId);

    }
}
