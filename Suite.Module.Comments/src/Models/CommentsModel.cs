/*
 * Stores and reads comments for the current experiment through ICommentsService and tells
 * listeners when they change. Comments arrive either from direct calls or as MsgAddComment
 * messages, and both paths end in AddComment. AddComment writes through the service, then raises
 * CommentsChanged and broadcasts MsgCommentsChanged. The experiment id is read from the shared
 * ExperimentSettings on each call rather than kept here.
 */
using System;
using System.Collections.Generic;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Comments.Services;

namespace Suite.Module.Comments.Models
{

    public class CommentsModel : ICommentsModel
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IAppInfrastructure _appInfrastructure;
        private readonly ICommentsService _service;

        public event EventHandler CommentsChanged;


        public CommentsModel(IAppInfrastructure appInfrastructure, ICommentsService service)
        {
            Log.Info("Comments Module initializing");

            _appInfrastructure = appInfrastructure;
            _service = service;


            // Registering in the constructor means messages are handled as soon as the instance
            // exists. The MsgCommentsChanged handler passes changes announced by any sender on to
            // this model's CommentsChanged listeners.
            _appInfrastructure.Messenger.Register<MsgAddComment>(this, AddExternalComment);
            _appInfrastructure.Messenger.Register<MsgCommentsChanged>(this, (c) =>
            {
                CommentsChanged?.Invoke(this, null);
            });
        }

        private void AddExternalComment(MsgAddComment obj)
        {
            AddComment(obj.Time, obj.Comment, obj.Type, obj.DescriptionLinkId);
        }

        public IList<ServiceAgent.Comment> GetAllComments()
        {
            Log.Info("Getting all comments");

            // With no experiment settings an empty list is returned and the service is not
            // queried.
            IList<ServiceAgent.Comment> comments=new List<ServiceAgent.Comment>();
            if (_appInfrastructure.ExperimentSettings!=null)
            {
                var experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
                comments = _service.GetAllComments(experimentId);
            }
            return comments;
        }

        public void AddComment(DateTime dateTime, string text, CommentType commentType, long descriptionLinkId)
        {
            Log.Info("Adding comment: " + text);

            // Precondition: ExperimentSettings must be set here, since unlike GetAllComments there
            // is no null check.
            var experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
            _service.AddComment(experimentId,dateTime,text,commentType,descriptionLinkId);

            CommentsChanged?.Invoke(this, null);
            _appInfrastructure.Messenger.Send(new MsgCommentsChanged());

        }

        public void Update(ServiceAgent.Comment comment)
        {
            Log.Info("Updating comment: " + comment.Text);
            // No local event is raised directly here; listeners learn of the edit only through the
            // MsgCommentsChanged message.
            _service.Update(comment);

            _appInfrastructure.Messenger.Send(new MsgCommentsChanged());
        }


    }
}
