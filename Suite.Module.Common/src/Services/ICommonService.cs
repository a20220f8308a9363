using Suite.Infrastructure.Enums;

namespace Suite.Module.Common.Services
{
    /// <summary>
    /// Looks up one stored comment by its type and link id.
    /// </summary>
    public interface ICommonService
    {
        string GetCommentIfExists(CommentType commentType, long descriptionLinkId);
    }
}
