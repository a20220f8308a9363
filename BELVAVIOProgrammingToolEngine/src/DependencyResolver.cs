using System;

namespace SequenceTool
{
    /// <summary>
    /// Resolves the engine's services and models through the container of GlobalsHost, which has
    /// loaded the engine's dependency modules.
    /// </summary>
    public static class DependencyResolver
    {
        public static T Get<T>()
        {
            return GlobalsHost.Instance.DependencyResolver.Get<T>();
        }

        public static object Get(Type service)
        {
            return GlobalsHost.Instance.DependencyResolver.Get(service);
        }
    }
}
