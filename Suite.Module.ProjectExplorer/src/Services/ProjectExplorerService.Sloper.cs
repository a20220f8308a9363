/*
 * Builds the project-explorer items for a photo experiment. The camera-images item comes first,
 * and only when one exists. Then come one parent item per slope, named after its sensor, with each
 * slope's stored calculations as its children. A database context is opened for the call and
 * disposed before the list is returned. Slopes come from one joined query, and their calculations
 * come from a separate query per slope.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Module.ProjectExplorer.Enums;
using Suite.Module.ProjectExplorer.Models;
using Suite.ServiceAgent;

namespace Suite.Module.ProjectExplorer.Services
{
    public partial class ProjectExplorerService
    {
        //************************
        // PHOTO (SLOPE) EXPERIMENT
        //************************
        /// <summary>
        /// Builds the tree for a photo experiment: top-level snapshots first, then each slope under
        /// the name of its sensor, with the slope's calculations as its children.
        /// </summary>
        public IList<ProjectItem> LoadSloperExperiments(long experimentId, IAppInfrastructure appInfrastructure)
        {
            IList<ProjectItem> _projectItems = new List<ProjectItem>();

            // A null result means there is nothing to show, so no folder item is added.
            ProjectItem cameraImagesFolder = GetCameraImagesItem(experimentId, null);
            if (cameraImagesFolder != null)
                _projectItems.Add(cameraImagesFolder);

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // An inner join on the sensor table, so a slope whose SensorId has no sensor row
                // is left out. ToList runs the query once, ordered by slope id, before the loop
                // sends its own queries.
                var slopes = db.Slopes.Where(s => s.ExperimentId == experimentId)
                    .Join(db.Sensors, s => s.SensorId, sensor => sensor.Id, (s, sensor) => new { Slope = s, SensorName = sensor.Name })
                    .OrderBy(s => s.Slope.Id).ToList();

                foreach (var slope in slopes)
                {
                    // The parent's ContentId is the slope id, and it matches the ParentId of each
                    // child below.
                    ProjectItem slopeProjItem = new ProjectItem()
                    {
                        CanOpenContent = true,
                        IsParent = true,
                        Name = slope.SensorName,
                        Description = getDescription(CommentType.Photo, slope.Slope.Id),
                        ContentId = slope.Slope.Id,
                        SensorId = slope.Slope.SensorId,
                        Type = ProjectItemType.SlopeExperimentOverview,
                        LoadType = LoadType.PhotoExperiment,
                        Children = new List<ProjectItem>(),
                        ExperimentId = experimentId,
                    };

                    // One query per slope, and the calculations keep the order the database
                    // returns. Each child's name is the calculation's Comment.
                    foreach (SlopeCalculation calculation in db.SlopeCalculations.Where(c => c.SlopeId == slope.Slope.Id).ToList())
                    {
                        slopeProjItem.Children.Add(new ProjectItem()
                        {
                            CanOpenContent = true,
                            Name = calculation.Comment,
                            Description = getDescription(CommentType.PhotoCalculation, calculation.Id),
                            ContentId = calculation.Id,
                            ParentId = slope.Slope.Id,
                            SensorId = slope.Slope.SensorId,
                            Type = ProjectItemType.SlopeExperimentItem,
                            LoadType = LoadType.PhotoCalculation,
                            ExperimentId = experimentId,
                        });
                    }

                    _projectItems.Add(slopeProjItem);
                }
            }
            return _projectItems;
        }
    }
}
