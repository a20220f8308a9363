/*
 * Holds two lists of long values for profiles and sensors, which the constructor sets empty so a
 * receiver can add to them at once.
 */
using System.Collections.Generic;

namespace Suite.Module.Profiling.ViewModels
{
    public class ActivityDepthUpdaterEventArgs
    {
        public IList<long> ProfilesToAdjustDepth { get; set; }
        public IList<long> SensorsToAdjustDepth { get; set; }

        public ActivityDepthUpdaterEventArgs()
        {
            ProfilesToAdjustDepth = new List<long>();
            SensorsToAdjustDepth = new List<long>();
        }
    }
}
