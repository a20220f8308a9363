/*
 * The connection to the target: none, being attempted, or established.
 */
namespace SequenceTool.Models
{
    public enum ConnectionState
    {
        Idle,
        Connecting,
        Connected
    }
}
