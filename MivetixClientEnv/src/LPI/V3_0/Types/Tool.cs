namespace MivetixClientEnv.LPI.V3_0.Types
{
    using System.Collections.Generic;
    
    /// <summary>
    /// Class used to send a V3 tool.
    /// </summary>
    public class Tool
    {
        public string name { get; set; }
        /// <summary>
        /// Each entry becomes one MethodRecord slot, kept in the same order.
        /// </summary>
        public IList<MivetixClientEnv.LPI.V3_0.Types.Method> methods { get; set; }
    }
}
