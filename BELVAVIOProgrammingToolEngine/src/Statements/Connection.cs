using System.Collections.Generic;

namespace SequenceTool.Statements
{
    /// <summary>
    /// A connection leaving a statement at one of its out pins. Views keep their own data with it
    /// under a key.
    /// </summary>
    public abstract class Connection
    {
        private readonly Dictionary<object, object> associatedData = new Dictionary<object, object>();

        protected Connection(StatementNode outNode, OutPin outPin)
        {
            OutNode = outNode;
            OutPin = outPin;
        }

        public StatementNode OutNode { get; private set; }

        public OutPin OutPin { get; private set; }

        public void SetAssociatedData(object key, object data)
        {
            associatedData[key] = data;
        }

        public object GetAssociatedData(object key)
        {
            object data;
            return associatedData.TryGetValue(key, out data) ? data : null;
        }

        public void ClearAssociatedData(object key)
        {
            associatedData.Remove(key);
        }
    }
}
