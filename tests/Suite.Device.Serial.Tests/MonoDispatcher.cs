using System;
using System.Windows.Threading;
using HarmonyLib;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// Stands in for the Dispatcher.BeginInvoke(Delegate, object[]) that Mono's WindowsBase leaves unimplemented: under
    /// Mono, the call is queued at normal priority, as .NET queues it.
    /// </summary>
    public static class MonoDispatcher
    {
        private static bool installed;

        public static void Install()
        {
            lock (typeof(MonoDispatcher))
            {
                if (installed || Type.GetType("Mono.Runtime") == null)
                    return;
                new Harmony(typeof(MonoDispatcher).FullName).Patch(
                    typeof(Dispatcher).GetMethod(nameof(Dispatcher.BeginInvoke), new[] { typeof(Delegate), typeof(object[]) }),
                    prefix: new HarmonyMethod(typeof(MonoDispatcher), nameof(BeginInvoke)));
                installed = true;
            }
        }

        private static bool BeginInvoke(Dispatcher __instance, Delegate method, object[] args, ref DispatcherOperation __result)
        {
            __result = __instance.BeginInvoke(DispatcherPriority.Normal, new Action(() => method.DynamicInvoke(args)));
            return false;
        }
    }
}
