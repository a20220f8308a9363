/*
 * Event data for a newly added comment: its time, text, type and the link id that keys comment
 * lookups together with the type.
 */
using System;
using Suite.Infrastructure.Enums;

namespace Suite.Module.Common.Events
{
    public class CommentAddedEventArgs : EventArgs
    {
        public DateTime Time { get; set; }
        public string Comment { get; set; }
        public CommentType Type { get; set; }
        public long DescriptionLinkId { get; set; }
    }
}
