using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Suite.Module.Camera.Helpers
{
    /// <summary>
    /// Gives a uEye camera its image memories and chains them into the capture sequence, so frames
    /// go round the memories while one is read.
    /// </summary>
    public static class uEyeMemoryHelper
    {
        private static readonly ConditionalWeakTable<uEye.Camera, List<int>> AllocatedMemories = new ConditionalWeakTable<uEye.Camera, List<int>>();

        /// <summary>
        /// Allocates count image memories; the first becomes the active one.
        /// </summary>
        public static uEye.Defines.Status AllocImageMems(uEye.Camera camera, int count)
        {
            var memories = AllocatedMemories.GetOrCreateValue(camera);
            for (var i = 0; i < count; i++)
            {
                var status = camera.Memory.Allocate(out var memoryId, i == 0);
                if (status != uEye.Defines.Status.Success) return status;
                memories.Add(memoryId);
            }
            return uEye.Defines.Status.Success;
        }

        /// <summary>
        /// Adds the memories AllocImageMems gave the camera to its capture sequence.
        /// </summary>
        public static uEye.Defines.Status InitSequence(uEye.Camera camera)
        {
            if (!AllocatedMemories.TryGetValue(camera, out var memories) || memories.Count == 0) return uEye.Defines.Status.NoSuccess;
            foreach (var memoryId in memories)
            {
                var status = camera.Memory.Sequence.Add(memoryId);
                if (status != uEye.Defines.Status.Success) return status;
            }
            return uEye.Defines.Status.Success;
        }
    }
}
