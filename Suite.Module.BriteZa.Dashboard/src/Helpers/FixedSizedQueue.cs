using System.Collections.Generic;

namespace Suite.Module.BriteZa.Dashboard.Helpers
{
    /// <summary>
    /// A queue of the latest values: once it holds Limit of them, each new one pushes the oldest
    /// out.
    /// </summary>
    public class FixedSizedQueue<T> : Queue<T>
    {
        public FixedSizedQueue(int limit)
        {
            Limit = limit;
        }

        public int Limit { get; }

        public new void Enqueue(T item)
        {
            base.Enqueue(item);
            while (Count > Limit)
            {
                Dequeue();
            }
        }
    }
}
