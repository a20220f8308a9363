/*
 * Application modes; an unset AppMode defaults to New, the zero value.
 */
namespace Suite.Infrastructure.Enums
{
    public enum AppMode
    {
        New,
        Loaded,
        Started
    }
}
