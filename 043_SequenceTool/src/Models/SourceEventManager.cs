using System;
using System.Windows;

namespace SequenceTool.Models
{
    /// <summary>
    /// Weak subscription to an event of a source: the listener gets the event through
    /// IWeakEventListener.ReceiveWeakEvent with the manager's type, and the source holds no strong
    /// reference to it. A manager subscribes its handler to the one event it stands for.
    /// </summary>
    public abstract class SourceEventManager<TSource, TManager> : WeakEventManager
        where TManager : SourceEventManager<TSource, TManager>, new()
    {
        public static void AddListener(TSource source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(TSource source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            Subscribe((TSource)source);
        }

        protected override void StopListening(object source)
        {
            Unsubscribe((TSource)source);
        }

        protected abstract void Subscribe(TSource source);

        protected abstract void Unsubscribe(TSource source);

        protected void OnEvent(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private static TManager CurrentManager
        {
            get
            {
                var manager = (TManager)GetCurrentManager(typeof(TManager));
                if (manager == null)
                {
                    manager = new TManager();
                    SetCurrentManager(typeof(TManager), manager);
                }
                return manager;
            }
        }
    }
}
