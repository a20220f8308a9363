using System;

namespace Suite.Device.FieldMultimeter.Plugins.Export
{
    internal interface IDialogService
    {
        /// <summary>
        /// Prompts for output folder path.
        /// </summary>
        string PromptForOutputFolderPath();

        /// <summary>
        /// Reports the completed.
        /// </summary>
        void ReportCompleted();

        /// <summary>
        /// Reports the failed.
        /// </summary>
        void ReportFailed();

        /// <summary>
        /// Reports the no sensors selected.
        /// </summary>
        void ReportNoSensorsSelected();

        /// <summary>
        /// Reports the export progress.
        /// </summary>
        /// <param name="action">The action.</param>
        void ReporterExportProgress(Action<ProgressDialogData> action);
    }
}
