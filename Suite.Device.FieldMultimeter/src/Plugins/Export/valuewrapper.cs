/*
 * Each Value read calls the provider under a lock on the wrapper, so concurrent reads through one
 * wrapper run one at a time.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  internal class ValueWrapper<T> where T : struct
  {
    public delegate T Provider();

    public ValueWrapper(Provider provider)
    {
      this.provider_ = provider;
    }

    public T Value
    {
      get 
      {
        lock (this)
        {
          return this.provider_();
        }
      }
     }

    private Provider provider_;
  }
}
