// Stand-in for the IDS peak camera SDK for .NET (peak.core.nodes): GenICam nodes that read and
// write the simulated camera's settings.
using System;
using System.Linq;

namespace peak.core.nodes
{
    public abstract class Node
    {
    }

    public class CommandNode : Node
    {
        private readonly Action _execute;

        internal CommandNode(Action execute)
        {
            _execute = execute;
        }

        public void Execute()
        {
            _execute();
        }

        /// <summary>
        /// Commands finish within Execute.
        /// </summary>
        public void WaitUntilDone()
        {
        }
    }

    public class EnumerationNode : Node
    {
        private readonly string[] _entries;

        /// <summary>
        /// The first entry is the current one.
        /// </summary>
        internal EnumerationNode(params string[] entries)
        {
            _entries = entries;
            Current = entries[0];
        }

        /// <summary>
        /// The SDK reads this with CurrentEntry(); here it is internal only.
        /// </summary>
        internal string Current { get; private set; }

        public void SetCurrentEntry(string entry)
        {
            if (!_entries.Contains(entry)) throw new ArgumentException("No such entry: " + entry);
            Current = entry;
        }
    }

    public class FloatNode : Node
    {
        private readonly double _minimum;
        private readonly double _maximum;
        private readonly double _increment;
        private readonly Func<double> _get;
        private readonly Action<double> _set;

        internal FloatNode(double minimum, double maximum, double increment, Func<double> get, Action<double> set)
        {
            _minimum = minimum;
            _maximum = maximum;
            _increment = increment;
            _get = get;
            _set = set;
        }

        public double Minimum()
        {
            return _minimum;
        }

        public double Maximum()
        {
            return _maximum;
        }

        public bool HasConstantIncrement()
        {
            return _increment > 0;
        }

        public double Increment()
        {
            return _increment;
        }

        public double Value()
        {
            return _get();
        }

        /// <summary>
        /// Throws for a value outside Minimum..Maximum.
        /// </summary>
        public void SetValue(double value)
        {
            if (value < _minimum || value > _maximum) throw new ArgumentOutOfRangeException(nameof(value), value, "Outside the node's range.");
            _set(value);
        }
    }

    public class IntegerNode : Node
    {
        private readonly Func<long> _get;
        private readonly Action<long> _set;

        /// <summary>
        /// A node without a setter is read-only.
        /// </summary>
        internal IntegerNode(Func<long> get, Action<long> set)
        {
            _get = get;
            _set = set;
        }

        public long Value()
        {
            return _get();
        }

        /// <summary>
        /// Unlike the SDK, no range is checked, and the node offers no Minimum, Maximum or
        /// Increment.
        /// </summary>
        public void SetValue(long value)
        {
            if (_set == null) throw new InvalidOperationException("The node is read-only.");
            _set(value);
        }
    }

    public class StringNode : Node
    {
        private readonly string _value;

        internal StringNode(string value)
        {
            _value = value;
        }

        public string Value()
        {
            return _value;
        }
    }
}
