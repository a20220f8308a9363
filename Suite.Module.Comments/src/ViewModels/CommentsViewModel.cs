/*
 * Backs the comments pane by holding the current experiment's comments as CommentViewModel items
 * and reloading them whenever the model raises CommentsChanged. New comments come from the
 * attached editor's CommentAdded event and go to the model's AddComment. Edited comments go to the
 * model's Update through UpdateComment. The model's change notification then triggers Load, which
 * adds only items that are not already shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Linq;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Common.Events;
using Suite.Module.Comments.Models;
using Suite.ServiceAgent;

namespace Suite.Module.Comments.ViewModels
{
    public class CommentsViewModel : ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ICommentsModel _model;
        private ObservableCollection<CommentViewModel> _comments;
        private Common.ViewModels.CommentViewModel _comment;

        /// <summary>
        /// Captured when the instance is created, so items are added to the collection on the
        /// creating thread, whichever thread raises CommentsChanged.
        /// </summary>
        Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

           
        public CommentsViewModel(IAppInfrastructure appInfrastructure, ICommentsModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;

            model.CommentsChanged += (c, e) =>
            {
                Load();
            };

            Load();
        }

        public bool IsReadonly
        {
            // True in every application mode except Started.
            get { return _appInfrastructure.AppMode != AppMode.Started; }
        }

        public Common.ViewModels.CommentViewModel Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                if (_comment != null)
                {
                    // Each editor assigned here gets this handler, so the comments it adds are
                    // written through the model.
                    _comment.CommentAdded += CommentOnCommentAdded;
                }
            }
        }

        private void CommentOnCommentAdded(object sender, CommentAddedEventArgs eventArgs)
        {
            if (eventArgs != null)
            {
                _model.AddComment(eventArgs.Time, eventArgs.Comment, eventArgs.Type, eventArgs.DescriptionLinkId);
                

             } 
        }

        public ObservableCollection<CommentViewModel> Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                OnPropertyChanged(() => Comments);
            }
        }

        private void Load()
        {
            var comments = _model.GetAllComments();

            if (Comments == null)
            {
                Comments = new ObservableCollection<CommentViewModel>();
            }

            if (comments != null)
            {
                foreach (var comment in comments)
                {
                    // Items are matched by TimeUpdated alone, so a loaded comment whose time
                    // equals one already listed is skipped. Of two rows with the same time, only
                    // the first is shown, and Load never removes or refreshes an item.
                    var found = Comments.Any(c => c.Model.TimeUpdated == comment.TimeUpdated);

                    if (!found)
                    {
                        
                        dispatcher.Invoke(new Action(() =>
                        {
                            Comments.Add(new CommentViewModel(comment));
                        }));

                        
                    }
                    
                }
            }
        }

        public void UpdateComment(Comment comment)
        {
            _model.Update(comment);

        }


    }
}
