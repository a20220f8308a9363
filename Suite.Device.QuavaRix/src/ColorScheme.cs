namespace Suite.Device.QuavaRix
{
    /// <summary>
    /// Positions in a channel's LED array as the controller reports it: [channel, R, G, B].
    /// </summary>
    public enum ColorScheme
    {
        Channel,
        Red,
        Green,
        Blue
    }
}
