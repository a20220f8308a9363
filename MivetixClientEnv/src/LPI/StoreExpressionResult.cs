/*
 * Immutable pair of a store outcome and an integer id, both set only through the constructor.
 */
namespace MivetixClientEnv.LPI
{

    public struct StoreExpressionResult
    {
        private StoreExpressionResultType result;
        private int id;

        public StoreExpressionResult(StoreExpressionResultType result, int id)
        {
            this.result = result;
            this.id = id;
        }

        public StoreExpressionResultType Result { get { return result; } }

        public int Id { get { return id; } }
    }

}
