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
            Bind<ICommentsModel>().To<CommentsModel>();
            Bind<ICommentsService>().To<CommentsService>();
        }
    }
}
