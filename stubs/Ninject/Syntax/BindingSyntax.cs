// Stand-in for Ninject's fluent binding syntax (To, ToConstant, InSingletonScope).
namespace Ninject.Syntax
{
    /// <summary>
    /// Sets the target type and scope on one binding, returning itself for chaining.
    /// </summary>
    public class BindingSyntax<T>
    {
        private readonly Binding _binding;

        internal BindingSyntax(Binding binding)
        {
            _binding = binding;
        }

        public BindingSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Implementation = typeof(TImplementation);
            return this;
        }

        public BindingSyntax<T> ToConstant(T value)
        {
            _binding.Implementation = value.GetType();
            _binding.Singleton = true;
            _binding.Instance = value;
            return this;
        }

        public BindingSyntax<T> InSingletonScope()
        {
            _binding.Singleton = true;
            return this;
        }
    }
}
