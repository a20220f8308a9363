// Stand-in for Ninject's InjectAttribute: marks the constructor the kernel uses.
using System;

namespace Ninject
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
    }
}
