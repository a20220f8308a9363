/*
 * Reads a comment's text from the experiment database by type name and link id, with a new context
 * per call.
 */
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.ServiceAgent;

namespace Suite.Module.Common.Services
{
    public class CommonService : ICommonService
    {
        public string GetCommentIfExists(CommentType commentType, long descriptionLinkId)
        {
            using (var dbContext = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The enum is matched by its name as text, and with several matches whichever row
                // the query yields first is used.
                var comment =
                    dbContext.Comments.Where(
                        c =>
                            c.CommentType == commentType.ToString() && c.DescriptionLinkId == descriptionLinkId)
                        .Select(c => c.Text).FirstOrDefault();

                // No match gives an empty string, never null.
                return comment ?? "";
            }
        }
    }
}
