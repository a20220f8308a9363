namespace Suite.Application.Logger
{
    /// <summary>
    /// Identifies the dockable panes of the logger application by name.
    /// </summary>
    public enum DockingPaneType
    {
        instrumentsPane,
        experimentPane,
        sensorsPane,
        analyzerPane,
        calibrationPane,
        liveDataPane,
        commentsPane
    }
}
