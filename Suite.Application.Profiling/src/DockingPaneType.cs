/*
 * Names the docking panes as enum members with no explicit values, so each takes its declaration
 * position, counting from zero.
 */
namespace Suite.Application.Profiling
{
    public enum DockingPaneType
    {
        instrumentsPane,
        calibrationPane,
        experimentPane,
        commentsPane,
        liveDataPane,
        sensorsPane, 
        motorXPositionPane,
        motorYPositionPane,
        motorZPositionPane,
        projectExplorerPane,
        motorSettingsPane,
        visualizePane,
        activityPane
    }
}
