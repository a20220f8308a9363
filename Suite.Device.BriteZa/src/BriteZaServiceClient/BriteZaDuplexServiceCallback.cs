/*
 * Receives calls from the duplex service and turns each into a .NET event on the client's
 * synchronization context. The service invokes one of the Send methods, which wraps its data in an
 * event-args object and posts a matching private On method to the context captured when the
 * callback was built. That On method then raises the public event. The event-args classes below
 * hold these payloads, and an UpdatedDevicesEventArgs carries either a DeviceContract or a string
 * list depending on the constructor used.
 */
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using Suite.Device.BriteZa.BriteZaServiceClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Suite.Device.BriteZa.BriteZaServiceClient
{
    //Each client klaed to the  service uses an insance of this class to relive messages from the service
    [CallbackBehavior(UseSynchronizationContext = true)]
    public class BriteZaDuplexCallback : IBriteZaDuplexCallback
    {
        /// <summary>
        /// Captured once at construction: built on a UI thread it is that thread's context,
        /// otherwise a default context whose Post queues work to the thread pool, so the handlers
        /// run wherever this object was created.
        /// </summary>
        private readonly SynchronizationContext _syncContext = AsyncOperationManager.SynchronizationContext;

        public event EventHandler<UpdatedDeviceEventArgs> DeviceUpdateEvent;
        public event EventHandler<UpdatedListEventArgs> ServiceCallbackEvent;
        public event EventHandler<UpdatedDevicesEventArgs> DevicesServiceCallbackEvent;



        public event EventHandler<DeviceMeasurementEventArgs> DeviceMeasurementEvent;
        public event EventHandler<DeviceList> DeviceListEvent;

        /// <summary>
        /// Post is asynchronous, so every Send method returns to the service before any handler
        /// runs.
        /// </summary>
        public void SendUpdatedList(List<String> items)
        {


            //Update the Events. This will start the events(update gui) in the Duplex Client class
            _syncContext.Post(this.OnServiceCallbackEvent, new UpdatedListEventArgs(items));
        }

        public void SendStream(List<BritezaDeviceObj> devices)
        {
           

            //Update the Events. This will start the events(update gui) in the Duplex Client class
            _syncContext.Post(this.OnMeasurementsCallbackEvent, new DeviceMeasurementEventArgs( devices));
        }
        public void SendUpdatedDeviceEvent(DeviceEvent _event)
        {

            //Update the Events. This will start the events(update gui) in the Duplex Client class
            _syncContext.Post(this.OnUpdatedDeviceEvent, new UpdatedDeviceEventArgs(_event));
        }

        public void SendDeviceList(DeviceContract devices)
        {

            //Update the Events. This will start the events(update gui) in the Duplex Client class
            _syncContext.Post(this.OnDeviceUpdateCallbackEvent, new UpdatedDevicesEventArgs(devices));
        }
        /// <summary>
        /// Copying the delegate to a local first means an unsubscribe between the null check and
        /// the call cannot turn the handler null.
        /// </summary>
        private void OnMeasurementsCallbackEvent(object state)
        {

            EventHandler<DeviceMeasurementEventArgs> handler = DeviceMeasurementEvent;
            DeviceMeasurementEventArgs e = state as DeviceMeasurementEventArgs;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnUpdatedDeviceEvent(object state)
        {

            EventHandler<UpdatedDeviceEventArgs> handler = DeviceUpdateEvent;
            UpdatedDeviceEventArgs e = state as UpdatedDeviceEventArgs;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnServiceCallbackEvent(object state)
        {
            EventHandler<UpdatedListEventArgs> handler = ServiceCallbackEvent;
            UpdatedListEventArgs list = state as UpdatedListEventArgs;
            if (handler != null)
            {
                handler(this, list);
            }
        }
        /// <summary>
        /// Raises DevicesServiceCallbackEvent for the DeviceContract posted by SendDeviceList.
        /// </summary>
        private void OnDeviceUpdateCallbackEvent(object state)
        {
            EventHandler<UpdatedDevicesEventArgs> handler = DevicesServiceCallbackEvent;
            UpdatedDevicesEventArgs list = state as UpdatedDevicesEventArgs;
            if (handler != null)
            {
                handler(this, list);
            }
        }


    }


    public class UpdatedListEventArgs : EventArgs
    {
        private List<String> _items;

        public List<String> ItemList
        {
            get { return _items; }
            set { _items = value; }
        }

        public UpdatedListEventArgs( List<String> items)
        {
            _items = items;
        }
     
    }
    public class UpdatedDeviceEventArgs : EventArgs
    {
       
        public int Id { get; set; }
        public double Value { get; set; }

        public DeviceEvent Event { get; set; }

        /// <summary>
        /// Sets Id, Value and Event together, while the single-argument constructor below leaves Id
        /// and Value at 0.
        /// </summary>
        public UpdatedDeviceEventArgs(int _id,double _value, DeviceEvent _event)
        {
            
            Event = _event;
            Value = _value;
            Id = _id;

        }
        public UpdatedDeviceEventArgs(DeviceEvent _event)
        {

            Event = _event;
           
        }
    }

    public class DeviceList : EventArgs
    {
        public List<DeviceObj> Devices;
        public List<DeviceObj> RemovedDevices;
        public List<DeviceObj> AddedDevices;
    }

    public class DeviceObj
    {
        public int serial;
        public int channel;
        public string name;
        public string description;
    }
    /// <summary>
    /// Timestamp is not set by either constructor, so it stays at default(DateTime) unless the
    /// receiver sets it.
    /// </summary>
    public class DeviceMeasurementEventArgs : EventArgs
    {
        public DeviceMeasurementEventArgs() { }
        public List<BritezaDeviceObj> devices;

        public DeviceMeasurementEventArgs(List<BritezaDeviceObj> _devices)
        {
            devices = _devices;
        }

        public DateTime Timestamp { get; set; }
    }
    /// <summary>
    /// Only one payload is filled, depending on the constructor: a contract leaves ItemList null,
    /// and a string list leaves device_contract null, so handlers must check which one is set. Id,
    /// Value and Event keep their defaults in both cases.
    /// </summary>
    public class UpdatedDevicesEventArgs : EventArgs
    {
        private List<String> _items;
        public DeviceContract device_contract;

        public int Id { get; set; }
        public long Value { get; set; }

        public DeviceEvent Event { get; set; }
        public List<String> ItemList
        {
            get { return _items; }
            set { _items = value; }
        }

        public UpdatedDevicesEventArgs(List<String> items)
        {
            _items = items;
        }

        public UpdatedDevicesEventArgs(DeviceContract _contract)
        {
            device_contract = _contract;
        }

    }


}
