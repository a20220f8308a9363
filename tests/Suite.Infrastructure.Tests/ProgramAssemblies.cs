using System;
using System.Reflection;
using Suite.Infrastructure;

namespace Suite.Infrastructure.Tests
{
    /// <summary>
    /// DependencyResolver loads every module and application assembly by name. Those that are not
    /// built beside this test are answered with an assembly that holds no Ninject module, so the
    /// resolver is built with the bindings of the assemblies that are here.
    /// </summary>
    public static class ProgramAssemblies
    {
        static ProgramAssemblies()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                return name.StartsWith("Suite.Module.") || name.StartsWith("Suite.Application.") ? typeof(ProgramAssemblies).Assembly : null;
            };
        }

        public static DependencyResolver Resolver => DependencyResolver.Instance;
    }
}
