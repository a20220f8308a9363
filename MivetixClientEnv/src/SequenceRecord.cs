/*
 * Read-only record of a sequence's id, name and creation time, filled by the constructor and
 * exposed through ISequenceRecord.
 */
using System;

namespace MivetixClientEnv
{
    class SequenceRecord : ISequenceRecord
    {
        public SequenceRecord(int id, String name, DateTime creationTimestamp)
        {
            Id = id;
            Name = name;
            CreationTimestamp = creationTimestamp;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public DateTime CreationTimestamp { get; private set; }
    }
}
