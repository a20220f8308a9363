namespace Suite.Application.Sloper
{
    /// <summary>
    /// Identifies the dockable panes of the sloper application by name.
    /// </summary>
    public enum DockingPaneType
    {
        instrumentsPane,
        experimentPane,
        sensorsPane,
        projectExplorerPane,
        calibrationPane,
        liveDataPane,
        commentsPane
    }
}
