/*
 * Generic handle to work that produces a T, can be cancelled and reports completion.
 */
namespace Suite.Device.MiniDataLogger
{
    public interface Task<T> 
    {
        void Cancel();
        T Get();
        bool IsCompleted { get; }
    }
}
