// Stand-in for a Ninject binding: the type a service resolves to and whether it is a singleton.
using System;

namespace Ninject
{
    internal class Binding
    {
        public Type Implementation;
        public bool Singleton;
        public object Instance;
    }
}
