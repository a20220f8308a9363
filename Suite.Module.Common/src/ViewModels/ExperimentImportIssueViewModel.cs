/*
 * Wraps an ImportIssue for display, building a one-line message with the upper-cased severity
 * name, a tab and the issue text, for example "ERROR\tFailed to initialize. Connection lost?".
 */
using Suite.Device.Interfaces;
using Suite.Infrastructure.Enums;

namespace Suite.Module.Common.ViewModels
{
    public class ExperimentImportIssueViewModel
    {
        private ImportIssue model_;

        public ExperimentImportIssueViewModel(ImportIssue model)
        {
            model_ = model;
            
            Message = string.Format("{0}\t{1}", Convert(model.Severity), model.Message);
        }

        public ImportIssue Model
        {
            get { return model_; }
        }

        public string Message { get; private set; }

        private static string Convert(ImportIssueSeverity value)
        {
            return value.ToString().ToUpper();
        }
    }
}
