namespace MivetixClientEnv.LPI.V3_0.Types
{
    /// <summary>
    /// Class used to send a V3 store expression result.
    /// </summary>
    public class StoreExpressionResult
    {
        public StoreExpressionResultType result { get; set; }
        /// <summary>
        /// Later passed to EvaluateStoredExpression and DropExpression to refer to this expression.
        /// </summary>
        public int id { get; set; }
    }
}
