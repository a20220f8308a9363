namespace MivetixClientEnv.LPI.V3_0.Types
{
    using System.Collections.Generic;
    /// <summary>
    /// Class used to send a V3 method argument.
    /// </summary>
    public class Argument
    {
        public MivetixClientEnv.LPI.V3_0.Types.ValueType type { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Text parsed as type; if it fails to parse, the whole tool list is rejected.
        /// </summary>
        public string defaultValue { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// Class used to send a V3 method.
    /// </summary>
    public class Method
    {
        public string name { get; set; }
        public MivetixClientEnv.LPI.V3_0.Types.MethodType methodType { get; set; }
        public MivetixClientEnv.LPI.V3_0.Types.ValueType returnType { get; set; }
        public IList<Argument> arguments { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Must be zero or more; Connection rejects negative values.
        /// </summary>
        public int toolSet { get; set; }
        public string durationExpression { get; set; }
    }
}
