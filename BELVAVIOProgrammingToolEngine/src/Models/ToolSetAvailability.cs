using System.Windows;
using System.Windows.Controls;

namespace SequenceTool.Models
{
    public static class ToolSetAvailability
    {
        /// <summary>
        /// Check whether a method's ToolSet value indicates availability in a given context.
        /// ToolSet 0 = available in all environments.
        /// Otherwise the method's bits must overlap with the context's bits.
        /// </summary>
        public static bool IsAvailableIn(int methodToolSet, int contextToolSet)
        {
            // Zero must be checked first, since 0 & anything is 0 and would otherwise deny it
            // everywhere.
            if (methodToolSet == 0)
                return true;

            // A zero context never matches a nonzero method; e.g. method 0b0110 with context
            // 0b0100 matches, with context 0b1001 it does not.
            return (methodToolSet & contextToolSet) != 0;
        }
    }
}
