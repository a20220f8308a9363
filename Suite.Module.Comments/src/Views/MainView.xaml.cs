using System;
using System.Linq;
using System.Windows.Controls;
using Suite.ServiceAgent;
using Suite.Infrastructure;
using Suite.Module.Comments.ViewModels;
using Telerik.Windows.Controls;

namespace Suite.Module.Comments.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After a grid row edit, the edited comment is passed to the view model only when its
        /// text differs from the one stored in the database.
        /// </summary>
        private void RadGridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            var viewModel = (CommentsViewModel) DataContext;
            var comment = ((CommentViewModel)e.NewData).Model;
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                if (db.Comments.Any(c => c.Id == comment.Id && c.Text != comment.Text))
                {
                    viewModel.UpdateComment(comment);
                }
            }


        }

        /// <summary>
        /// Connects the view model to the shared comment box's view model, taken from the
        /// DataContext of the element named comment. Nothing is connected while DataContext is
        /// still null.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
           var viewModel = (CommentsViewModel) DataContext;
           if (viewModel != null)
           {
               viewModel.Comment = (Common.ViewModels.CommentViewModel) comment.DataContext;

           }
           
        }
    }
}
