/*
 * Pushes pressure readings to subscribed observers. Subscribe adds an observer and returns a token
 * whose Dispose removes it again. SetMeasurements sends each current observer its own new
 * PressureData that carries only the pressure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Suite.Device.Firesting.Pressure
{
    public class PressureDataProvider : IObservable<PressureData>
    {
        private List<IObserver<PressureData>> observers;
        public PressureDataProvider()
        {
            observers = new List<IObserver<PressureData>>();
        }
        public IDisposable Subscribe(IObserver<PressureData> observer)
        {
            // A repeated subscription is not added twice, but it still returns a fresh token for
            // the same observer.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
            return new UnSubscriber(observers, observer);
        }

        private void MeasurementsChanged(float pres)
        {
            // Observers must not subscribe or unsubscribe from inside OnNext, since changing the
            // list while it is enumerated throws InvalidOperationException.
            foreach (IObserver<PressureData> observer in observers)
            {
                observer.OnNext(new PressureData(pres));
            }
        }

        public void SetMeasurements(float pres)
        {
            MeasurementsChanged(pres);
        }

        private class UnSubscriber : IDisposable
        {
            /// <summary>
            /// This is the provider's own list, so Dispose changes which observers the provider
            /// notifies.
            /// </summary>
            private List<IObserver<PressureData>> lstObservers;
            private IObserver<PressureData> observer;
            public UnSubscriber(List<IObserver<PressureData>> ObserversCollection, IObserver<PressureData> observer)
            {
                lstObservers = ObserversCollection;
                this.observer = observer;
            }
            public void Dispose()
            {
                // Disposing twice is harmless, because removing an observer that is no longer
                // present does nothing.
                if (observer != null)
                {
                    lstObservers.Remove(observer);
                }
            }

        }
    }
}
