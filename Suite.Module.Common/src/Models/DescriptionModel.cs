/*
 * Looks up the stored description text for a comment type and link id by delegating to a
 * CommonService it creates itself, so no service is injected.
 */
using Suite.Infrastructure.Enums;

namespace Suite.Module.Common.Models
{
    using Suite.Module.Common.Services;

    public class DescriptionModel : IDescriptionModel
    {
        private readonly ICommonService _service;

        public DescriptionModel()
        {
            _service = new CommonService();
        }

        public string GetDescriptionIfExists(CommentType type, long descriptionLinkId)
        {
            return _service.GetCommentIfExists(type, descriptionLinkId);
        }
    }
}
