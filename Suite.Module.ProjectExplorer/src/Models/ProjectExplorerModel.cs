/*
 * Holds the explorer's top-level items for the current experiment and reloads them when an
 * experiment starts or a MsgProjectItemAdded message arrives. Load picks the service method by
 * experiment type, replaces Items with the list the service returns, and then raises
 * ProjectItemsChanged, which the view model turns into property-change notifications. When
 * ExperimentSettings is null or the type is Rate, Items ends up empty.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Module.ProjectExplorer.Enums;
using Suite.Module.ProjectExplorer.Services;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Telerik.Windows.Data;
using System;

namespace Suite.Module.ProjectExplorer.Models
{
    public class ProjectExplorerModel : IProjectExplorerModel
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IProjectExplorerService _service;

        public IList<ProjectItem> Items { get; set; }
        public event EventHandler ProjectItemsChanged;

        public ProjectExplorerModel(IAppInfrastructure appInfrastructure, IProjectExplorerService service)
        {
            Items = new List<ProjectItem> { };
            _appInfrastructure = appInfrastructure;
            // Subscribing here means every experiment start reloads the tree, with no call needed
            // from the view.
            _appInfrastructure.ExperimentStarted += delegate { Load(); };
            _service = service;
            _appInfrastructure.Messenger.Register<MsgProjectItemAdded>(this, ProjectItemAdded);
        }

        public void Load()
        {
            // Clearing first leaves an empty list when no branch below assigns Items, which
            // happens when there are no settings or the experiment is a Rate experiment.
            Items.Clear();

            if (_appInfrastructure.ExperimentSettings != null)
            {
                switch (_appInfrastructure.ExperimentSettings.Type)
                {
                    case Suite.Infrastructure.Enums.ExperimentType.Photo:
                        this.LoadSloperExperiments(_appInfrastructure.ExperimentSettings.ExperimentId);
                        break;
                    case Suite.Infrastructure.Enums.ExperimentType.Logger:
                        this.LoadLoggers(_appInfrastructure.ExperimentSettings.ExperimentId);
                        break;
                    case Suite.Infrastructure.Enums.ExperimentType.Profiling:
                        this.LoadProfileExperiments(_appInfrastructure.ExperimentSettings.ExperimentId);
                        break;
                    case Suite.Infrastructure.Enums.ExperimentType.Rate:
                        break;
                }
            }

            // The event fires after every Load, including empty results, and passes null event
            // args.
            if (ProjectItemsChanged != null)
                ProjectItemsChanged(this, null);
        }

        private void ProjectItemAdded(MsgProjectItemAdded msgProjectItemAdded)
        {
            Load();
        }

        void LoadProfileExperiments(long experimentId)
        {
            Items = _service.LoadProfileExperiments(experimentId);
        }

        void LoadSloperExperiments(long experimentId)
        {
            Items = _service.LoadSloperExperiments(experimentId, _appInfrastructure);
        }

        void LoadLoggers(long experimentId)
        {
            Items = _service.LoadLoggers(experimentId);
        }
    }

    /// <summary>
    /// One node of the explorer tree. Children nests further nodes, Type and LoadType say what kind
    /// of record the node is and what opening it loads, and ContentId is that record's database
    /// key.
    /// </summary>
    public class ProjectItem
    {
        public LoadType LoadType { get; set; }
        public ProjectItemType Type { get; set; }
        public long SensorId { get; set; }
        // Id of the thing so that we can retrive it from db
        public long ContentId { get; set; }
        public long DbId { get; set; }

        /// <summary>
        /// IsParent marks folder-like nodes that carry Children.
        /// </summary>
        public bool IsParent { get; set; }
        public long ParentId { get; set; }
        public string Name { get; set; }
        public object Content { get; set; }
        public List<ProjectItem> Children { get; set; }
        public string Description { get; set; }
        public bool CanOpenContent { get; set; }
        public long ExperimentId { get; set; }
    }
}
