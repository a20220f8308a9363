/*
 * Forces a blocking garbage collection across every generation each time CleanupMemory is called.
 */
using System;
using System.IO.Ports;

namespace Suite.Device.FieldMultimeter.Import
{
  internal static class Hacks
  {
    public static void CleanupMemory()
    {
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
    }
  }
}
