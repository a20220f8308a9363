/*
 * Wraps one stored Comment entity for display and editing in the comments grid. It converts the
 * stored time back to a DateTime and exposes the text for edits.
 */
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.ViewModels;
using Suite.Foundation.Converters;
using Suite.ServiceAgent;

namespace Suite.Module.Comments.ViewModels
{
    public class CommentViewModel : ViewModelBase
    {
        private readonly Comment _model;

        public System.DateTime TimeUpdated
        {
            get { return UnixTimeConverter.FromDBTime(_model.TimeUpdated); }
        }

        public string CommentType
        {
            get { return _model.CommentType; }
        }

        public string Text
        {
            get { return _model.Text; }
            // Edits go straight into the wrapped entity, which MainView then passes to
            // UpdateComment for saving.
            set { _model.Text = value; }
        }

        public bool IsReadOnly
        {
            get
            {
                Infrastructure.Enums.CommentType commentType;

                // If the stored name doesn't parse, commentType keeps the enum's default value and
                // is compared as that value.
                System.Enum.TryParse(CommentType, out commentType);
                if (commentType == Infrastructure.Enums.CommentType.StartExperiment)
                {
                    return true; // Don't allow editing comment if it is the autocreated (VHL) comment.
                }
                return false;
            }
        }


        public Comment Model
        {
            get { return _model; }
        }

        public CommentViewModel(Comment model)
        {
            _model = model;
        }
    }
}
