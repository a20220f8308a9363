/*
 * Hands out one ResourceManager for the SequenceTool.Strings resources of this assembly, built on
 * first use, so texts can be looked up by key.
 */
using System.Resources;

namespace SequenceTool
{
    /// <summary>
    /// The engine's texts (Strings.resx), looked up by key.
    /// </summary>
    internal class Strings
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                // Only the first read builds the manager; every later read returns that same
                // instance.
                if (resourceManager == null)
                    resourceManager = new ResourceManager("SequenceTool.Strings", typeof(Strings).Assembly);
                return resourceManager;
            }
        }
    }
}
