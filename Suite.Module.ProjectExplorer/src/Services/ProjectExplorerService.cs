/*
 * Builds the explorer tree from the experiment database. LoadProfileExperiments and LoadLoggers
 * each start with an experiment-wide camera-image folder when images exist. They then add one
 * parent node per profile experiment or logger, nesting its profiles, analyses or Stox settings
 * and a folder of images for that record. GetCameraImagesItem and getDescription each open their
 * own ExperimentDB context for their query, and getDescription fills descriptions with a stored
 * comment or a fallback hint. LoadLoggers also writes generated logger names back to the database.
 */
using Suite.ServiceAgent;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Suite.Module.ProjectExplorer.Models;
using Suite.Module.ProjectExplorer.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure;
using System.Windows.Controls;
using System.Windows;
using Suite.Infrastructure.Enums;

namespace Suite.Module.ProjectExplorer.Services
{
    public partial class ProjectExplorerService : IProjectExplorerService
    {
        /// <summary>
        /// Returns the experiment-level image folder, if any, followed by one node per profile
        /// experiment in query order. Profiles become children of their experiment, each holding
        /// its analyses and then its own image folder. An experiment with no profile experiments
        /// and no images yields an empty list.
        /// </summary>
        public IList<ProjectItem> LoadProfileExperiments(long ExperimentId)
        {
            IList<ProjectItem> _projectItems = new List<ProjectItem>();

            ProjectItem cameraImagesFolder = GetCameraImagesItem(ExperimentId, null); // this method giives us the project items witht the cameras children [UniCam]
            if (cameraImagesFolder != null)
                _projectItems.Add(cameraImagesFolder);

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                List<ProfileExperiment> profileExperiments = new List<ProfileExperiment>();

                profileExperiments = db.ProfileExperiments.Where(l => l.ExperimentId == ExperimentId).ToList();

                foreach (ProfileExperiment pExperiment in profileExperiments)
                {
                    // CanOpenContent true together with LoadType ProfileExperiment lets this node
                    // open the whole profile experiment. The experiment's Id serves both as
                    // ContentId here and as ParentId of the nested nodes.
                    ProjectItem profileExperimentProjItem = new ProjectItem()
                    {
                        CanOpenContent = true,
                        IsParent = true,
                        Name = pExperiment.Name,
                        Description = getDescription(CommentType.ProfileExperiment, pExperiment.Id),
                        ContentId = pExperiment.Id,
                        Type = ProjectItemType.ProfileItem,
                        LoadType = LoadType.ProfileExperiment,
                        Children = new List<ProjectItem>(),
                        ExperimentId = ExperimentId,
                    };

                    // One query per profile experiment loads its profiles. An experiment without
                    // profiles keeps an empty Children list.
                    List<Profile> profiles = db.Profiles.Where(sl => sl.ProfileExperimentId == pExperiment.Id).ToList();

                    if (profiles.Count > 0)
                    {
                        int profileNumber = 1;
                        foreach (Profile profile in profiles)
                        {
                            // Profile nodes can't be opened themselves (CanOpenContent is false)
                            // and act only as folders for analyses and images.
                            ProjectItem profileProjItem = new ProjectItem()
                            {
                                CanOpenContent = false,
                                IsParent = true,
                                ContentId = profile.Id,
                                ParentId = pExperiment.Id,
                                Type = ProjectItemType.ProfileItem,
                                LoadType = LoadType.Profile,
                                Description = getDescription(CommentType.Profile, profile.Id),
                                Name = profile.Name,
                                Children = new List<ProjectItem>(),
                            };

                            List<ProfileAnalysisSetting> profileAnalysisSettings = new List<ProfileAnalysisSetting>();
                            profileAnalysisSettings = db.ProfileAnalysisSettings.Where(sl => sl.ProfileId == profile.Id).ToList();
                            foreach (ProfileAnalysisSetting analysis in profileAnalysisSettings)
                            {
                                ProjectItem analysisProjItem = new ProjectItem();
                                analysisProjItem.CanOpenContent = true;
                                analysisProjItem.Type = ProjectItemType.ProfileItem;
                                analysisProjItem.Name = analysis.Name;
                                analysisProjItem.ContentId = analysis.Id;
                                // ParentId is the profile experiment's Id, not the profile's, so
                                // it matches the ParentId of the profile node itself.
                                analysisProjItem.ParentId = pExperiment.Id;
                                analysisProjItem.Description = getDescription(CommentType.ProfilingAnalysis, analysis.Id);
                                analysisProjItem.LoadType = LoadType.AnalyseData;

                                profileProjItem.Children.Add(analysisProjItem);
                            }

                            // The profile node is added before its image folder is attached.
                            // Because the same object is changed afterwards, the folder still
                            // appears, placed after the analysis children.
                            profileExperimentProjItem.Children.Add(profileProjItem);

                            // Images whose SubExperimentId is this profile's Id form a folder for
                            // this profile.
                            ProjectItem profileCameraImagesFolder = GetCameraImagesItem(ExperimentId, profile.Id);
                            if (profileCameraImagesFolder != null)
                                profileProjItem.Children.Add(profileCameraImagesFolder);

                            profileNumber++;
                        }
                    }

                    _projectItems.Add(profileExperimentProjItem);
                }
            }
            return _projectItems;
        }

        //************************
        // LOGGER EXPERIMENT
        //************************
        public IList<ProjectItem> LoadLoggers(long experimentId)
        {
            // The Logger query compares against this int copy, while the image lookups and the
            // ExperimentId fields keep the long value.
            int expId = (int)experimentId;
            IList<ProjectItem> _logger = new List<ProjectItem>();

            ProjectItem cameraImagesFolder = GetCameraImagesItem(experimentId, null);
            if (cameraImagesFolder != null)
                _logger.Add(cameraImagesFolder);

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                List<ServiceAgent.Logger> logger = db.Loggers.Where(l => l.ExperimentId == expId).ToList();

                // loggerNumber counts from 1 in query order and names loggers whose Name is
                // exactly empty; for example, the third logger with Name "" becomes "Logger 3".
                int loggerNumber = 1;
                foreach (ServiceAgent.Logger logs in logger)
                {
                    ProjectItem loggerProjItem = new ProjectItem()
                    {
                        CanOpenContent = true,
                        IsParent = true,
                        ContentId = logs.Id,
                        Description = getDescription(CommentType.LoggerExperiment, logs.Id),
                        Name = logs.Name== "" ? "Logger " + loggerNumber.ToString() : logs.Name,
                        Type = ProjectItemType.LoggerItem,
                        ExperimentId = experimentId,
                        Children = new List<ProjectItem>(),
                    };

                    // Stox settings are matched by their ExperimentId against the logger's Id, so
                    // they hang under the logger rather than under the experiment.
                    List<StoxAnalysisSetting> stoxAS = db.StoxAnalysisSettings.Where(sl => sl.ExperimentId == logs.Id).ToList();
                    foreach (StoxAnalysisSetting StoxAnalysis in stoxAS)
                    {
                        ProjectItem analysisProjItem = new ProjectItem();
                        analysisProjItem.ParentId = logs.Id;
                        analysisProjItem.SensorId = StoxAnalysis.SensorId;
                        // Unlike the logger node, this child takes its ExperimentId from the
                        // logger record rather than from the method argument.
                        analysisProjItem.ExperimentId = logs.ExperimentId;
                        analysisProjItem.Name = " Stox analysis " + StoxAnalysis.Id.ToString();
                        analysisProjItem.ContentId = StoxAnalysis.Id;
                        analysisProjItem.CanOpenContent = true;
                        analysisProjItem.Type = ProjectItemType.StoxItem;

                        loggerProjItem.Children.Add(analysisProjItem);
                    }

                    ProjectItem loggerCameraImages = GetCameraImagesItem(experimentId, logs.Id);
                    if (loggerCameraImages != null)
                        loggerProjItem.Children.Add(loggerCameraImages);

                    _logger.Add(loggerProjItem);
                    // Writing the display name back and saving persists a generated "Logger N"
                    // name, so later loads find it already set. SaveChanges runs once per logger
                    // inside the loop.
                    logs.Name = loggerProjItem.Name;
                    db.SaveChanges();

                    loggerNumber++;
                }
            }
            return _logger;
        }

        // If we have images accosiated wihth this experimetn then return the camera items.
        private ProjectItem GetCameraImagesItem(long experimentId, long? subExperimentId)
        {
            // Returns null when no images match, which lets callers skip the folder; otherwise it
            // returns one folder node holding one leaf per image. Top-level callers pass null for
            // subExperimentId, while the nested calls pass the profile or logger Id.
            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var sqlDatasource = db.Images.Where(i => i.ExperimentId == experimentId && i.SubExperimentId == subExperimentId);
                // Only these five columns are read from Images.
                var images = sqlDatasource.Select(i => new { Id = i.Id, Image_Description = i.Image_Description, Image_Name = i.Image_Name, ExperimentId = i.ExperimentId, SubExperimentId = i.SubExperimentId }).ToList();
                
                
                if (images.Count > 0)
                {
                    List<ProjectItem> cameraCaptures = new List<ProjectItem>();
                    foreach (var image in images)
                    {
                        ProjectItem snapshot = new ProjectItem()
                        {
                            CanOpenContent = true,
                            ContentId = image.Id,
                            Description = image.Image_Description,
                            Name = image.Image_Name,
                            ExperimentId = experimentId,
                            Type = ProjectItemType.CameraImageItem,
                            LoadType = LoadType.CameraImage,
                        };
                        cameraCaptures.Add(snapshot);
                    }

                    // The folder carries no ContentId, only its children, and ExperimentId ties it
                    // to the experiment.
                    ProjectItem camImages = new ProjectItem()
                    {
                        CanOpenContent = true,
                        Name = "UniCam Snapshots",
                        IsParent = true,
                        Children = cameraCaptures,
                        ExperimentId = experimentId,
                        Type = ProjectItemType.CameraImageFolderItem,
                        LoadType = LoadType.CameraImageFolder,
                    };
                    return camImages;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Looks up the first comment whose CommentType string equals the enum name and whose
        /// DescriptionLinkId is the record Id. For example, (Profile, 7) matches rows with
        /// "Profile" and 7. Null or empty text falls back to the fixed hint.
        /// </summary>
        private string getDescription(CommentType type, long descriptionLinkId)
        {
            string commentType = type.ToString();

            string description;
            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                description = db.Comments.Where(co => co.CommentType == commentType && co.DescriptionLinkId == descriptionLinkId).Select(co => co.Text).FirstOrDefault();
            }
            if (string.IsNullOrEmpty(description))
                description = "Right click for options.";

            return description;
        }
    }
}
