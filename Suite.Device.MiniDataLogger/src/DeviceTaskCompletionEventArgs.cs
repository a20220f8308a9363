/*
 * Carries a device task's outcome: whether the task itself succeeded, plus its typed result, which
 * DeploymentFetcher checks separately.
 */
#pragma warning disable CS1591
namespace Suite.Device.MiniDataLogger
{
    public class DeviceTaskCompletionEventArgs<T>
    {
        public DeviceTaskCompletionEventArgs(bool isSuccess, T result)
        {
            IsSuccess = isSuccess;
            Result = result;
        }

        public bool IsSuccess { get; private set; }
        public T Result { get; private set; }
    }
}
#pragma warning restore CS1591
