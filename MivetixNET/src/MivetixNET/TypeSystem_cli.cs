/*
 * Collects method registrations and exposes shared type system values. Each RegisterMethod call
 * wraps its arguments and delegate in a Method, which is a MethodRecord that keeps the delegate,
 * and appends it to a list. GetMethods then returns that list in registration order. TypeSystem
 * exposes the boolean true and false strings through static properties.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>
    /// This class wraps a Method associated with a registrar
    /// </summary>
    internal class Method : MethodRecord
    {
        private IMethodRegistrar.MethodDelegate methodDelegate_;

        public Method(IMethodRegistrar.MethodDelegate methodDelegate,
            string name,
            string description,
            int toolSet,
            IToolMethodArgument[] arguments,
            string durationExpression,
            ToolMethodType methodType,
            ValueType returnType)
           : base(name, description, toolSet, arguments, durationExpression, methodType, returnType)
        {
            methodDelegate_ = methodDelegate;
        }

        /// <summary>
        /// Returns the delegate given at construction, which is the code to call for this method.
        /// </summary>
        public IMethodRegistrar.MethodDelegate GetCallable()
        {
            return methodDelegate_;
        }
    }

    /// <summary>
    /// This class implements the MethodRegistrar interface.
    /// </summary>
    internal class MethodRegistrar : IMethodRegistrar
    {
        private List<Method> methods_;

        public MethodRegistrar()
        {
            methods_ = new List<Method>();
        }

        public virtual void RegisterMethod(IMethodRegistrar.MethodDelegate methodDelegate,
            string name,
            string description,
            int toolSet,
            IToolMethodArgument[] arguments,
            string durationExpression,
            ToolMethodType methodType,
            ValueType returnType)
        {
            // No check is made for duplicate names, so registering a name twice yields two
            // entries.
            var method = new Method(methodDelegate, name, description, toolSet, arguments, durationExpression, methodType, returnType);
            methods_.Add(method);
        }

        public List<Method> GetMethods()
        {
            // Returns the live list, not a copy. Methods registered later appear in a list already
            // obtained.
            return methods_;
        }
    }

    /// <summary>
    /// This class is the central type system registry.
    /// </summary>
    public partial class TypeSystem
    {
        private static string booleanTrue_;
        private static string booleanFalse_;

        /// <summary>
        /// Both values are static, so they are shared by all users of TypeSystem.
        /// </summary>
        public static string BooleanTrue { get { return booleanTrue_; } }
        public static string BooleanFalse { get { return booleanFalse_; } }
    }
}

#pragma warning restore 1591
