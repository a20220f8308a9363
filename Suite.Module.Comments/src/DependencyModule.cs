using Suite.Foundation;
using Suite.Module.Common.ViewModels;
using Suite.Module.Comments.Models;
using Suite.Module.Comments.Services;
using Suite.Module.Comments.ViewModel;
using Suite.Module.Comments.ViewModels;
using Ninject.Modules;

namespace Suite.Module.Comments
{
    /// <summary>
    /// Binds the model and service interfaces that CommentsViewModel and CommentsModel receive
    /// through their constructors.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            // One model for the whole program: it is the receiver of MsgAddComment, resolved once at
            // start, so comments are stored whether or not the Comments pane is open, and only once.
            Bind<ICommentsModel>().To<CommentsModel>().InSingletonScope();
            Bind<ICommentsService>().To<CommentsService>();
        }
    }
}
