/*
 * Timeout choices for IClientTransport.Connect, giving 500 and 3000 when cast to int.
 */
namespace TelvaLio.Services
{
    public enum TimeoutType
    {
        ShortTimeout = 500,
        LongTimeout = 3000
    }
}
