namespace MivetixClientEnv.LPI.V3_0.Types
{
    /// <summary>
    /// Class used to send a V3 evaluate result.
    /// </summary>
    public class EvaluateResult
    {        
        public EvaluateResultType result { get; set; }
        /// <summary>
        /// Read by Connection only when result is OK; otherwise it is ignored.
        /// </summary>
        public Value value { get; set; }
    }
}
