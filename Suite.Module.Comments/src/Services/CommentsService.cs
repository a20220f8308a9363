/*
 * Reads and writes Comment rows of the experiment database, filtered by experiment id. Each method
 * opens its own ExperimentDB context from SuiteConnection.ConnectionString and disposes it before
 * returning, so the returned entities are detached and Update must reattach them. Comment types
 * are stored as the enum's name string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Foundation.Converters;

namespace Suite.Module.Comments.Services
{
    public class CommentsService : ICommentsService
    {
        public IList<ServiceAgent.Comment> GetAllComments(long experimentId)
        {
            List<ServiceAgent.Comment> comments;

            using (var db = new ServiceAgent.ExperimentDB(SuiteConnection.ConnectionString))
            {

                comments = db.Comments.Where(c => c.ExperimentId == experimentId).ToList();

            }

            return comments;
        }

        public IList<ServiceAgent.Comment> GetComments(long experimentId, CommentType commentType)
        {
            List<ServiceAgent.Comment> comments;

            using (var db = new ServiceAgent.ExperimentDB(SuiteConnection.ConnectionString))
            {

                // The type is matched by its enum name, the same string AddComment writes.
                comments = db.Comments.Where(c => c.ExperimentId == experimentId && c.CommentType == commentType.ToString()).ToList();

            }

            return comments;
        }

        public void AddComment(long experimentId, DateTime dateTime, string comment, CommentType commentType,
            long descriptionLinkId)
        {
            var type = commentType.ToString();

            using (var db = new ServiceAgent.ExperimentDB(SuiteConnection.ConnectionString))
            {
                // An existing comment is matched by experiment, type and description link id
                // together.
                var exists =
                    db.Comments.Where(c => c.ExperimentId == experimentId && c.CommentType == type && c.DescriptionLinkId == descriptionLinkId)
                        .FirstOrDefault();
                // The old row is deleted and saved before the new one is added, so with a positive
                // link id a second call replaces the first instead of adding a duplicate. With a
                // link id of zero or less, every call adds another row.
                if (exists != null && descriptionLinkId > 0) // Only overwrite if the link is valid (ie not a type marker or custom type.)
                {
                    db.Comments.Remove(exists);
                    db.SaveChanges();
                }

                var item = new ServiceAgent.Comment
                {
                    ExperimentId = experimentId,
                    TimeUpdated = UnixTimeConverter.ToDBTime(dateTime),
                    CommentType = commentType.ToString(),
                    Text = comment,
                    DescriptionLinkId = descriptionLinkId
                };

                db.Comments.Add(item);

                db.SaveChanges();
            }

        }

        public void Update(ServiceAgent.Comment comment)
        {
            using (var db = new ServiceAgent.ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Setting the state to Modified attaches the detached entity and makes SaveChanges
                // write all of its columns, not only the changed ones.
                db.Entry(comment).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
        }
    }
}
