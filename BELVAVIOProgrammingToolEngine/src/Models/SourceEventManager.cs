using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SequenceTool.Models
{
    /// <summary>
    /// Weak subscription to an event of a source: the listener gets the event through
    /// IWeakEventListener.ReceiveWeakEvent with the manager's type, and neither the source nor the
    /// manager keeps the listener alive. A manager subscribes its handler to the one event it
    /// stands for, once per source.
    /// </summary>
    public abstract class SourceEventManager<TSource, TManager>
        where TManager : SourceEventManager<TSource, TManager>, new()
    {
        private static readonly TManager manager = new TManager();

        private readonly ConditionalWeakTable<object, List<WeakReference>> listeners = new ConditionalWeakTable<object, List<WeakReference>>();

        public static void AddListener(TSource source, IWeakEventListener listener)
        {
            lock (manager.listeners)
            {
                List<WeakReference> sourceListeners;
                if (!manager.listeners.TryGetValue(source, out sourceListeners))
                {
                    sourceListeners = new List<WeakReference>();
                    manager.listeners.Add(source, sourceListeners);
                    manager.Subscribe(source);
                }
                sourceListeners.Add(new WeakReference(listener));
            }
        }

        protected abstract void Subscribe(TSource source);

        protected void OnEvent(object sender, EventArgs e)
        {
            IWeakEventListener[] alive;
            lock (listeners)
            {
                List<WeakReference> sourceListeners;
                if (!listeners.TryGetValue(sender, out sourceListeners))
                    return;
                sourceListeners.RemoveAll(l => !l.IsAlive);
                alive = sourceListeners.Select(l => l.Target).OfType<IWeakEventListener>().ToArray();
            }
            foreach (var listener in alive)
                listener.ReceiveWeakEvent(typeof(TManager), sender, e);
        }
    }
}
