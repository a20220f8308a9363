/*
 * Contract for fetching a description text by comment type and link id.
 */
using Suite.Infrastructure.Enums;

namespace Suite.Module.Common.Models
{
    public interface IDescriptionModel
    {
        string GetDescriptionIfExists(CommentType type, long descriptionLinkId);
    }
}
