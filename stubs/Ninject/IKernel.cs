// Stand-in for Ninject's IKernel: the container members the code calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        BindingSyntax<T> Bind<T>();
        void Load(Assembly assembly);
        void Load(IEnumerable<Assembly> assemblies);
        void Load(params INinjectModule[] modules);
        T Get<T>();
        object Get(Type service);
    }
}
