/*
 * Exposes the model's items to the view. The constructor hooks ProjectItemsChanged to raise change
 * notifications for Items and NoItemsVisibility, then triggers the first Load so the initial tree
 * reaches the view the same way. The view model also hands out the app infrastructure and the
 * service, and forwards MsgOpenPane messages through the messenger.
 */
using System.Collections.ObjectModel;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.ProjectExplorer.Models;
using Suite.Module.ProjectExplorer.Services;
using Suite.Module.ProjectExplorer.Enums;
using Telerik.Windows.Controls;
using System.Windows;


namespace Suite.Module.ProjectExplorer.ViewModels
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// </summary>
    public class ProjectExplorerViewModel : ViewModelBase
    {
        #region -- Data members --
        // Used by the framework to provide services to the application.
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IProjectExplorerService _service;
        private readonly Models.IProjectExplorerModel _model;
        #endregion

        #region -- Properties --
        /// <summary>
        /// Visible when there are no items to show, Hidden otherwise.
        /// </summary>
        public Visibility NoItemsVisibility
        {
            get
            {
                if(Items != null)
                    if(Items.Count == 0)
                        return Visibility.Visible;

                if(Items == null)
                    return Visibility.Visible;
                
                return Visibility.Hidden;
            }
        }
        public ObservableCollection<ProjectItem> Items
        {
            get
            {
                // Each read copies the model's current list into a new ObservableCollection, so
                // after a Load the view rebinds to the replaced list.
                return new ObservableCollection<ProjectItem>(_model.Items);
            }
        }
        #endregion

        public ProjectExplorerViewModel(IAppInfrastructure appInfrastructure, IProjectExplorerService service, Models.IProjectExplorerModel model)
        {
            _appInfrastructure = appInfrastructure;
            _service = service;
            _model = model;
            _model.ProjectItemsChanged += delegate { OnPropertyChanged(() => Items); OnPropertyChanged(() => NoItemsVisibility); };
            // Load runs after the handler is attached, so the notification from its
            // ProjectItemsChanged is not missed.
            _model.Load();
        }

        public void SendMessage(MsgOpenPane message)
        {
            _appInfrastructure.Messenger.Send(message);
        }

        public IAppInfrastructure GetAppInfrastructure()
        {
            return _appInfrastructure;
        }

        public IProjectExplorerService GetService()
        {
            return _service;
        }
    }
}
