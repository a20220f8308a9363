using System.Collections.Generic;
using System.Linq;
using SequenceTool.Models;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// A read-only view of another project (a sequence deployed on the target): a document per
    /// sequence, Main active first.
    /// </summary>
    public class ProjectPreviewViewModel
    {
        private readonly IList<DocumentViewModel> documents;

        public ProjectPreviewViewModel(IMainModel model)
        {
            documents = model.Project.Sequences
                .Select(s => (DocumentViewModel)new SequenceDocumentViewModel(new SequenceViewModel(s, model.Project, model)))
                .ToList();
            ActiveDocument = documents.FirstOrDefault(d => d.Name == "Main") ?? documents.FirstOrDefault();
        }

        public IEnumerable<DocumentViewModel> Documents
        {
            get { return documents; }
        }

        public DocumentViewModel ActiveDocument { get; set; }
    }
}
