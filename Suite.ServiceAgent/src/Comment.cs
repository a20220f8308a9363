/*
 * Entity for ExperimentDB.Comments, with the same properties as CommonComment; DescriptionLinkId
 * is optional and the comment type is a free string.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class Comment
    {
        public long Id { get; set; }
        public string Text { get; set; }
        public long ExperimentId { get; set; }
        public string CommentType { get; set; }
        public long TimeUpdated { get; set; }
        public long? DescriptionLinkId { get; set; }
    }
}
