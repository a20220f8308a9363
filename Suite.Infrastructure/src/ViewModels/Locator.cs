/*
 * Supplies a view model object for binding. At run time it resolves ModelType through
 * DependencyResolver.Instance, and in the designer it instantiates ModelDesignType through its
 * parameterless constructor. Design mode is checked only once, when the Locator is constructed. In
 * design mode with no ModelDesignType, ViewModel returns null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using log4net;

namespace Suite.Infrastructure.ViewModels
{
    public class Locator
    {
        readonly bool _isInDesignMode;

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Locator()
        {
            _isInDesignMode = IsInDesignMode();
        }

        public Type ModelType { get; set; }

        private Type ModelDesignType { get; set; }

        public object ViewModel
        {
            get
            {
                object retVal = null;
                if (!_isInDesignMode)
                {
                    try
                    {
                        // Resolution is repeated on every read of ViewModel, and nothing is cached
                        // here.
                        retVal = DependencyResolver.Instance.Get(ModelType);
                    }
                    catch (Exception e)
                    {
                        Log.Fatal(e.Message, e);
                        // The failure is logged as fatal and then rethrown, wrapped with the
                        // requested type's full name.
                        throw new InvalidOperationException(string.Format("View model couldn't be created from interface of type " + ModelType.FullName), e);
                    }
                }
                else if (ModelDesignType != null)
                {
                    // An abstract type, or one with no public parameterless constructor, is
                    // rejected here with a clear message rather than failing later inside
                    // Activator.
                    if (ModelDesignType.IsAbstract || ModelDesignType.GetConstructor(Type.EmptyTypes) == null)
                    {
                        throw new InvalidOperationException("Provided design time view model (" + ModelDesignType.FullName + ") is not be a concrete type with a parameterless constructor");
                    }
                    try
                    {
                        retVal = Activator.CreateInstance(ModelDesignType);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException("Provided design time view model (" + ModelDesignType.FullName + ") type could not be instantiated", e);
                    }
                }
                return retVal;
            }
        }

        private bool IsInDesignMode()
        {
            // Reads the default value of the IsInDesignMode attached property as registered for
            // FrameworkElement. The designer overrides that default to true, so outside a designer
            // this returns false.
            return (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;
        }
    }
}
