/*
 * Defines the records that describe tools to the type system: ToolMethodArgument describes one
 * argument (type, name, default value, description), MethodRecord describes one method with its
 * arguments, and ToolRecord groups method records under a tool name. Interpreter and Tool are
 * partial classes. Here they add tool registration, access to a core tool record and the dispose
 * pattern. A Tool subclass must implement OnRegister, which is handed an IMethodRegistrar.
 */
using System.Runtime.CompilerServices;
using System;

#pragma warning disable 1591

namespace MivetixNET
{
    /// <summary>
    /// This class provides access to argument information for type system elements.
    /// </summary>
    public class ToolMethodArgument : IToolMethodArgument
    {
        private ValueType type_;
        private string name_;
        private Value defaultValue_;
        private string description_;

        public ToolMethodArgument(ValueType type, string name, Value defaultValue, string description)
        {
            type_ = type;
            name_ = name;
            defaultValue_ = defaultValue;
            description_ = description;
        }

        public virtual MivetixNET.ValueType Type { get { return type_; } }
        public virtual string Name { get { return name_; } }
        public virtual MivetixNET.Value DefaultValue { get { return defaultValue_; } }
        public virtual string Description { get { return description_; } }

        /// <summary>
        /// Two arguments are equal when Type, Name and DefaultValue match, so Description is
        /// ignored. Because the check uses `as`, an instance of a subclass can also compare equal.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null) return false;

            var arg = o as ToolMethodArgument;
            if (arg == null)
                return false;

            return Type == arg.Type && Name == arg.Name && DefaultValue == arg.DefaultValue;
        }

        public override int GetHashCode()
        {
            // Adds the name's hash to the numeric value of Type. Arguments that are equal share
            // Name and Type, so they always get the same hash, which keeps hash-based collections
            // consistent with Equals. A null Name throws here.
            return Name.GetHashCode() + (int)Type;
        }
    }

    /// <summary>
    /// This class receives registrations from type systems.
    /// </summary>
    public class MethodRecord : IMethodRecord
    {
        private string name_;
        private ToolMethodType type_;
        private ValueType returnType_;
        private IToolMethodArgument[] arguments_;
        private string description_;
        private int toolSet_;
        private string durationExpression_;

        public MethodRecord(string name,
            string description,
            int toolSet,
            IToolMethodArgument[] arguments,
            string durationExpression,
            ToolMethodType methodType,
            ValueType returnType)
        {
            name_ = name;
            type_ = methodType;
            returnType_ = returnType;
            arguments_ = arguments;
            description_ = description;
            toolSet_ = toolSet;
            durationExpression_ = durationExpression;
        }

        public virtual string Name { get { return name_; } }
        public virtual ToolMethodType Type { get { return type_; } }
        public virtual ValueType ReturnType { get { return returnType_; } }
        /// <summary>
        /// Returns the array given to the constructor, not a copy, so a caller that changes an
        /// element changes this record too.
        /// </summary>
        public virtual IToolMethodArgument[] Arguments { get { return arguments_; } }
        public virtual string Description { get { return description_; } }
        public virtual int ToolSet { get { return toolSet_; } }
        public virtual string DurationExpression { get { return durationExpression_; } }
    }

    /// <summary>
    /// This class defines a record for a tool.
    /// </summary>
    public class ToolRecord : IToolRecord
    {
        private string name_;
        private IMethodRecord[] methods_;

        public ToolRecord(string name, IMethodRecord[] methods)
        {
            name_ = name;
            methods_ = methods;
        }

        public virtual string Name { get { return name_; } }
        public virtual IMethodRecord[] Methods { get { return methods_; } }
    }

    public partial class Interpreter : IDisposable
    {
        private IToolRecord coreTool_;

        /// <summary>
        /// Hands the tool to RegisterNativeTool without any other processing.
        /// </summary>
        public void RegisterTool(Tool tool)
        {
            RegisterNativeTool(tool);
        }

        public IToolRecord GetCoreTool()
        {
            // Returns the field as it stands. The field starts out null.
            return coreTool_;
        }

        /// <summary>
        /// With disposing true, ReleaseImpl runs. With disposing false, nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        /// <summary>
        /// Runs the releasing path, then tells the GC not to call a finalizer for this object,
        /// since its resources are already released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public abstract partial class Tool : IDisposable
    {
        /// <summary>
        /// Each concrete tool implements this to declare its methods on the given registrar.
        /// </summary>
        public abstract void OnRegister(IMethodRegistrar methodRegistrar);

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseImpl();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

#pragma warning restore 1591
