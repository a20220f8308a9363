using System;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using log4net;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Locator instances comprise two properties, one for the concrete view model type, and
    /// one for a view-model object instance.
    /// Instances can be used from within XAML templates to automatically
    /// locate an adequate view model. If in design mode, an instance of a specified design-time
    /// view model is instantiated. Otherwise, a view model appropriate for the pertinent view is
    /// automatically located using a dependency injection container, such as Ninject.
    /// </summary>
    class Locator : DependencyObject
    {
        // Obtains class logger
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Caches indication whether we are in design mode or not
        private bool isInDesignMode;

        /// <summary>
        /// Public default ctor for Locator.
        /// </summary>
        public Locator()
        {
            // Evaluated once per instance; design mode cannot change during an instance's
            // lifetime.
            isInDesignMode = IsInDesignMode();
        }

        /// <summary>
        /// The type of the view model that this instance locates.
        /// </summary>
        public Type ModelType { get; set; }

        /// <summary>
        /// Dependency property for associating view plugin and view model.
        /// </summary>
        public static readonly DependencyProperty ViewPluginProperty =
            DependencyProperty.Register("ViewPlugin", typeof(Object), typeof(Locator), new PropertyMetadata(null));

        /// <summary>
        /// The content of the view plugin that this instance locates.
        /// </summary>
        public Object ViewPlugin { get { return GetValue(ViewPluginProperty); } set { SetValue(ViewPluginProperty,value);} }

        /// <summary>
        /// The design-time view model's type.
        /// </summary>
        public Type ModelDesignType { get; set; }

        /// <summary>
        /// Returns an object instance of a type that is appropriate for the given view model type.
        /// </summary>
        public object ViewModel
        {
            get
            {
                object model = null;
                if (!isInDesignMode)
                {
                    try
                    {
                        // A fresh resolve on every read of ViewModel, so each binding evaluation
                        // may yield a different instance depending on the container's scope.
                        model = GlobalsHost.Instance.DependencyResolver.Get(ModelType);
                    }
                    catch (Exception)
                    {
                        log.Error(string.Format("Exception caught while creating view model of type {0}. Rethrowing ", ModelType.FullName));
                        // Logged and rethrown unchanged so the original exception and stack reach
                        // the binding engine.
                        throw;
                    }
                }
                else if (ModelDesignType != null)
                {
                    // Checked before instantiation so a bad design type gives a clear message
                    // rather than an activation failure.
                    if (ModelDesignType.IsAbstract || ModelDesignType.GetConstructor(Type.EmptyTypes) == null)
                    {
                        throw new InvalidOperationException(string.Format("Provided design time view model ({0}) is not be a concrete type with a parameterless constructor", ModelDesignType.FullName));
                    }
                    try
                    {
                        model = Activator.CreateInstance(ModelDesignType);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException(string.Format("Provided design time view model ({0}) type could not be instantiated", ModelDesignType.FullName), e);
                    }
                }

                // Runs in both modes; in design mode without ModelDesignType the model is null and
                // nothing is plugged.
                var o = ViewPlugin;
                if(o != null)
                {
                    IViewSocket viewSocket = model as IViewSocket;
                    if(viewSocket != null)
                    {
                        // Handed over as a weak reference so the view model does not keep the view
                        // plugin alive.
                        viewSocket.Plug(new WeakReference(o));
                    }
                }

                return model;
            }
        }

        /// <summary>
        /// Let's VS find out whether or not this object instance is in design mode.
        /// </summary>
        /// <returns>a bool specifying if we're in design mode or not</returns>
        private bool IsInDesignMode()
        {
            DependencyPropertyDescriptor descriptor =
                DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement));

            // The designer overrides this metadata default, so reading it reports design mode
            // without needing a visual element.
            return (bool)descriptor.Metadata.DefaultValue;
        }
    }
}
