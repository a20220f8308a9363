/*
 * ProjectItemType gives the kind of node in the explorer tree, and LoadType gives which content
 * opening that node loads; both are set on ProjectItem nodes.
 */
namespace Suite.Module.ProjectExplorer.Enums
{
    public enum ProjectItemType
    {
        SlopeExperimentItem,
        SlopeExperimentOverview,

        LoggerItem,

        ProfileItem,

        CameraImageItem,
        CameraImageFolderItem,

        StoxItem,
    }

    public enum LoadType
    {
        PhotoExperiment,
        PhotoCalculation,

        ProfileExperiment,
        Profile,
        AnalyseData,

        CameraImage,
        CameraImageFolder,
    }
}
