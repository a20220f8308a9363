/*
 * Immutable pair of an evaluation outcome and its Value. A default instance holds the default
 * values of both fields.
 */
using MivetixNET;

namespace MivetixClientEnv.LPI
{

    public struct EvaluateResult
    {
        private EvaluateResultType result;
        private Value value;

        public EvaluateResult(EvaluateResultType result, Value value)
        {
            this.result = result;
            this.value = value;
        }

        public EvaluateResultType Result { get { return result; } }

        public Value Value { get { return value; } }
    }

}
