/*
 * The contract the comments view model uses to list, add and edit comments for the current
 * experiment, and to be told when they change.
 */
using System.Collections.Generic;
using Suite.Infrastructure.Enums;

namespace Suite.Module.Comments.Models
{
    public interface ICommentsModel
    {
        void AddComment(System.DateTime dateTime, string comment, CommentType commentType, long descriptionLinkId);
        IList<ServiceAgent.Comment> GetAllComments();

        event System.EventHandler CommentsChanged;

        void Update(ServiceAgent.Comment comment);
    }
}
