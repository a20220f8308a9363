// Stand-in for Ninject's StandardKernel: holds bindings, loads modules from assemblies and builds
// objects by constructor injection; concrete classes without a binding resolve to themselves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// Keeps a list of bindings per service type, filled by Bind and by modules that Load runs once
    /// per name, and resolves a service by building its bound or own concrete type through
    /// constructor injection, caching singletons on their binding.
    /// </summary>
    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly List<string> _modules = new List<string>();

        public BindingSyntax<T> Bind<T>()
        {
            var binding = new Binding();
            if (!_bindings.ContainsKey(typeof(T)))
                _bindings[typeof(T)] = new List<Binding>();
            _bindings[typeof(T)].Add(binding);
            return new BindingSyntax<T>(binding);
        }

        public void Load(Assembly assembly)
        {
            Load(new[] { assembly });
        }

        // Every public, non-abstract module with a parameterless constructor is loaded. Types that
        // can't be loaded (their base lives in an assembly this runtime lacks) are passed over.
        public void Load(IEnumerable<Assembly> assemblies)
        {
            Load(assemblies.SelectMany(ExportedTypes).Where(IsModule)
                .Select(t => (INinjectModule)Activator.CreateInstance(t))
                .ToArray());
        }

        private static IEnumerable<Type> ExportedTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null && t.IsPublic);
            }
        }

        private static bool IsModule(Type type)
        {
            try
            {
                return typeof(INinjectModule).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                    && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public void Load(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                if (_modules.Contains(module.Name))
                    throw new NotSupportedException("A module named " + module.Name + " is already loaded.");
                _modules.Add(module.Name);
                module.OnLoad(this);
            }
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type service)
        {
            List<Binding> bindings;
            // A service with no binding that is not a concrete class, or one with more than one
            // binding, throws InvalidOperationException in this stub, unlike Ninject, which throws
            // its ActivationException.
            if (!_bindings.TryGetValue(service, out bindings))
            {
                if (!IsSelfBindable(service))
                    throw new InvalidOperationException("No binding is registered for " + service + ".");
                return Create(service);
            }
            if (bindings.Count > 1)
                throw new InvalidOperationException("More than one binding is registered for " + service + ".");

            var binding = bindings[0];
            if (!binding.Singleton)
                return Create(binding.Implementation);
            lock (binding)
            {
                return binding.Instance ?? (binding.Instance = Create(binding.Implementation));
            }
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters;
        }

        // The [Inject] constructor if there is one, else the one with the most parameters that can
        // all be resolved; a parameter with a default value and no binding takes its default.
        private object Create(Type type)
        {
            var constructors = type.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                ?? constructors.Where(c => c.GetParameters().All(p => _bindings.ContainsKey(p.ParameterType) || IsSelfBindable(p.ParameterType) || p.HasDefaultValue))
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException("No constructor of " + type + " can be resolved.");

            var arguments = constructor.GetParameters()
                .Select(p => !_bindings.ContainsKey(p.ParameterType) && !IsSelfBindable(p.ParameterType) && p.HasDefaultValue ? p.DefaultValue : Get(p.ParameterType)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
