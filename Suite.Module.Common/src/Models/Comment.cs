/*
 * Plain data record of a comment: its time, text and type held as a string.
 */
using System;

namespace Suite.Module.Common.Models
{
    public class Comment
    {
        public DateTime Time { get; set; }
        public string Text { get; set; }
        public string CommentType { get; set; }
    }
}
