// Stand-in for Ninject's modules: a module adds its bindings to the kernel that loads it.
using Ninject.Syntax;

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        string Name { get; }
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        private IKernel _kernel;

        public virtual string Name => GetType().FullName;

        public void OnLoad(IKernel kernel)
        {
            _kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>()
        {
            return _kernel.Bind<T>();
        }
    }
}
