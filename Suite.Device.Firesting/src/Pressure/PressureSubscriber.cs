/*
 * Observer that keeps the latest PressureData from a provider; OnNext overwrites it, and the
 * completion and error callbacks only write a console line.
 */
using System;

namespace Suite.Device.Firesting.Pressure
{
    public class PressureSubscriber : IObserver<PressureData>
    {
        public PressureData Data
        {
            get { return data; }
            set { data = value; }
        }

        private PressureData data;
        private IDisposable unsubscriber;
        public PressureSubscriber() { }
        public PressureSubscriber(IObservable<PressureData> provider)
        {
            unsubscriber = provider.Subscribe(this);
        }
        /// <summary>
        /// Subscribes only while no token is held, so a call with a second provider is ignored.
        /// </summary>
        public void Subscribe(IObservable<PressureData> provider)
        {
            if (unsubscriber == null)
            {
                unsubscriber = provider.Subscribe(this);
            }
        }
        /// <summary>
        /// Needs a prior subscription, since unsubscriber is set only by subscribing; it stays set
        /// afterwards, so a later Subscribe call does not subscribe again.
        /// </summary>
        public void Unsubscribe()
        {
            unsubscriber.Dispose();
        }
        public void OnCompleted()
        {
            Console.WriteLine("Additional temperature data will not be transmitted.");
        }

        public void OnError(Exception error)
        {
            Console.WriteLine("Some error has occurred..");
        }

        public void OnNext(PressureData value)
        {
            data = value;
        }
    }
}
