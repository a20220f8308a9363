/*
 * Entity for CommonDBEntities.CommonComments, identical in shape to Comment, so the same comment
 * text and type fit either database.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonComment 
    {
        public long Id { get; set; }
        public string Text { get; set; }
        public long ExperimentId { get; set; }
        public string CommentType { get; set; }
        public long TimeUpdated { get; set; }
        public long? DescriptionLinkId { get; set; }
    }
}
