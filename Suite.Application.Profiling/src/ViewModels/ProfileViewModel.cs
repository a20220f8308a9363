/*
 * Turns messenger requests to delete or describe profiling items into user dialogs and, on
 * confirmation, into service calls plus notifications. The constructor subscribes one handler per
 * message type on the shared messenger. A delete request stores the target id in a field and opens
 * a RadWindow confirmation; its Closed callback reads that field back, calls ProfilingService,
 * then sends MsgProjectItemAdded with the current experiment id and MsgProfilingSectionDeleted
 * naming what was removed. A description request opens a modal DescriptionView and, if accepted,
 * sends a comment and MsgProjectItemAdded. IsMeasuring mirrors the measuring state messages.
 */
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Suite.Infrastructure.ViewModels;
using ViewModelBase = Suite.Infrastructure.ViewModels.ViewModelBase;
using System.Windows;
using Suite.Infrastructure.Messages;
using Suite.Application.Profiling.Sevice;
using GalaSoft.MvvmLight;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Common.ViewModels;
using Telerik.Windows.Controls;
using Suite.Infrastructure.Enums;
using Suite.Module.Common.Views;
using Suite.Utilities;

namespace Suite.Application.Profiling.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsMeasuring; in this class it changes only when a
        /// MsgMeasuringStateChanged message arrives.
        /// </summary>
        private bool _isMeasuring;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ProfilingService _service;
        /// <summary>
        /// Pending ids for the three delete confirmations: each is written when a delete request
        /// arrives and read back in the matching Closed callback, which receives no id of its own.
        /// </summary>
        private long _analysisIdToBeDeleted;
        private long _profileExperimentIdToBeDeleted;
        private long _profileIdToBeDeleted;

        public ProfileViewModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
            // Each ProfilingService call opens its own database context, so this one instance
            // serves every handler.
            _service = new ProfilingService();
            // The delete handlers only ask for confirmation; the actual deletes run later, in
            // their Closed callbacks.
            _appInfrastructure.Messenger.Register<MsgDeleteProfileExperiment>(
                this, DeleteProfileExperiment);
            _appInfrastructure.Messenger.Register<MsgDeleteProfile>(
                this, DeleteProfile);
            _appInfrastructure.Messenger.Register<MsgDeleteProfileAnalysisSettingscs>(
                this, DeleteAnalysisSettings);
            _appInfrastructure.Messenger.Register<MsgAddProfileDescription>(
                this, SaveProfileDescription);
            _appInfrastructure.Messenger.Register<MsgAddProfileExperimentDescription>(
                this, SaveProfileExperimentDescription);
            _appInfrastructure.Messenger.Register<MsgMeasuringStateChanged>(
                this, MeasuringStateChanged);
        }

        private void MeasuringStateChanged(MsgMeasuringStateChanged message)
        {
            IsMeasuring = message.IsMeasuring;
        }
        
        public bool IsMeasuring 
		{
		    get { return _isMeasuring; }
		    // The setter raises change notification through the expression overload of
		    // OnPropertyChanged, so every state message notifies, even one that repeats the
		    // current value.
		    protected set
		    { _isMeasuring = value; OnPropertyChanged(() => IsMeasuring); }
		}

        private void SaveProfileExperimentDescription(MsgAddProfileExperimentDescription message)
        {
            var viewModel = new DescriptionViewModel(CommentType.ProfileExperiment, message.ProfileExperimentId);
            var window = new DescriptionView
            {
                DataContext = viewModel
            };

            viewModel.DescriptionText = "Enter a short description for your profile experiment:";

            // ShowDialog blocks until the window closes, so DialogResult and the typed Description
            // are read only afterwards.
            window.ShowDialog();

            // DialogResult is a nullable bool; only an explicit true sends anything, so a
            // cancelled dialog, or one closed with no result, changes nothing.
            if (window.DialogResult == true)
            {
                // The comment text joins the name and the entry, e.g. name "Run A" and entry
                // "baseline" give "Run A - baseline", stamped with SteadyClock.Now.
                _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, message.ProfileExperimentName + " - " + viewModel.Description,
                    CommentType.ProfileExperiment, message.ProfileExperimentId));

                // MsgProjectItemAdded is sent here without an ExperimentId, unlike the delete
                // paths, which set it.
                var msg = new MsgProjectItemAdded();
                _appInfrastructure.Messenger.Send(msg);
            }
        }

        private void SaveProfileDescription(MsgAddProfileDescription message)
        {
            // Same flow as the experiment description, keyed by CommentType.Profile and the
            // profile id.
            var viewModel = new DescriptionViewModel(CommentType.Profile, message.ProfileId);
            var window = new DescriptionView()
            {
                DataContext = viewModel
            };

            viewModel.DescriptionText = "Enter a short description for your profile:";

            window.ShowDialog();

            if (window.DialogResult == true)
            {
                _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, message.ProfileName + " - " + viewModel.Description,
                    CommentType.Profile, message.ProfileId));

                var msg = new MsgProjectItemAdded();
                _appInfrastructure.Messenger.Send(msg);
            }
        }

        private void DeleteProfileExperiment(MsgDeleteProfileExperiment message)
        {
            _profileExperimentIdToBeDeleted = message.ProfileExperimentId;
            // Owner is the one active application window, or null when no window is active.
            RadWindow.Confirm(new DialogParameters()
                {
                    Content = "Warning: This will delete the experiment\n along with profiles including their analyzes.\n" + "\n" + "Proceed?",
                    Header = "Delete Profile experiment",
                    Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                    Closed = OnDeleteProfileExperimentConfirmClosed
                }
                );
        }

        private void OnDeleteProfileExperimentConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            // A null result is treated like No; only true goes on to delete.
            if (e.DialogResult != null)
            {
                if ((bool) e.DialogResult)
                {
                    // The service logs and swallows its own errors, so the notifications below are
                    // sent even when the delete did not happen.
                    var profileIds = _service.DeleteProfileExperiment(_profileExperimentIdToBeDeleted);
                    var msg = new MsgProjectItemAdded { ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId };
                    _appInfrastructure.Messenger.Send(msg);
                    // ProfileIds lists the profiles removed along with the experiment; no separate
                    // MsgProfilingSectionDeleted is sent for each of them.
                    var deletedMessage = new MsgProfilingSectionDeleted
                        {
                            TypeDeleted = DeleteType.ProfileExperiment,
                            Id = _profileExperimentIdToBeDeleted,
                            ProfileIds = profileIds
                        };
                    _appInfrastructure.Messenger.Send(deletedMessage);
                }
            }
        }

        private void DeleteProfile(MsgDeleteProfile message)
        {
            _profileIdToBeDeleted = message.ProfileId;
            RadWindow.Confirm(new DialogParameters()
            {
                Content = "Warning: This profile and analyzes for this profile will be deleted" + "\n" + "\n" + "Proceed?",
                Header = "Delete Profile",
                Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                Closed = OnDeleteProfileConfirmClosed
            }
                );
        }
       
        private void OnDeleteProfileConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult != null)
            {
                if ((bool)e.DialogResult)
                {
                    // Deleting a profile also deletes its analyses inside the service, but only
                    // the profile id is reported below.
                    _service.DeleteProfile(_profileIdToBeDeleted);
                    var msg = new MsgProjectItemAdded { ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId };
                    _appInfrastructure.Messenger.Send(msg);
                    var deletedMessage = new MsgProfilingSectionDeleted
                    {
                        TypeDeleted = DeleteType.Profile,
                        Id = _profileIdToBeDeleted
                    };
                    _appInfrastructure.Messenger.Send(deletedMessage);
                   
                }
            }
        }

        
        private void DeleteAnalysisSettings(MsgDeleteProfileAnalysisSettingscs message)
        {
            _analysisIdToBeDeleted = message.ProfileAnalysisSettingsId;
            RadWindow.Confirm(new DialogParameters()
            {
                Content = "Warning: This analysis will be deleted" + "\n" + "\n" + "Proceed?",
                Header = "Delete Analysis",
                Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                Closed = OnDeleteAnalysisSettingsConfirmClosed
            }
                );
        }

        private void OnDeleteAnalysisSettingsConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult != null)
            {
                if ((bool)e.DialogResult)
                {
                    // Removes the analysis settings row together with its DS-and-theta settings
                    // and analysis data.
                    _service.DeleteAnalysis(_analysisIdToBeDeleted);
                    var msg = new MsgProjectItemAdded { ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId };
                    _appInfrastructure.Messenger.Send(msg);
                    var deletedMessage = new MsgProfilingSectionDeleted
                    {
                        TypeDeleted = DeleteType.AnalyseSettings,
                        Id = _analysisIdToBeDeleted
                    };
                    _appInfrastructure.Messenger.Send(deletedMessage);
                }
            }
        }

        /// <summary>
        /// Read-only pass-through of the infrastructure's current application mode; this class
        /// raises no change notification for it.
        /// </summary>
        public AppMode AppMode
        {
            get { return _appInfrastructure.AppMode; }
        }
    }
}
