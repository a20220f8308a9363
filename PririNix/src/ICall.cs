/*
 * Call handles that can be cancelled from another thread. A timeout of -1, the default, is passed
 * to Monitor.Wait and waits without limit.
 */
namespace PririNix
{
    public interface ICall
    {
        void Cancel();
    }

    public interface IVoidCall : ICall
    {
        void Execute(int timeoutMilliseconds = -1);
    }

    public interface ICallWithResult<Type> : ICall
    {
        Type Execute(int timeoutMilliseconds = -1);
    }
}
