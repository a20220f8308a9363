/*
 * Data access for experiment comments: list all comments or those of one type for an experiment,
 * add a comment with its time, type and description link, and save an edited comment.
 */
using System.Collections.Generic;
using Suite.Infrastructure.Enums;

namespace Suite.Module.Comments.Services
{
    public interface ICommentsService
    {
        IList<ServiceAgent.Comment> GetAllComments(long experimentId);

        IList<ServiceAgent.Comment> GetComments(long experimentId, CommentType commentType);
        void AddComment(long experimentId, System.DateTime dateTime, string commentText, CommentType commentType,
            long descriptionLinkId);
        void Update(ServiceAgent.Comment comment);
    }
}
