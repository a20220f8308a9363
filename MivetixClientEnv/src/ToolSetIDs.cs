/*
 * Two named integer constants for tool-set identifiers.
 */
namespace MivetixClientEnv
{
    public class ToolSetIDs
    {
        public const int TOOLSET_DEPLOYMENTONLY = 5;
        public const int TOOLSET_MANUALCONTROLONLY = 10;
    }
}
