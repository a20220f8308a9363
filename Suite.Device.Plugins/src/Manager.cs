/*
 * Keeps a lock-guarded list of plugins, each stored with the activation context it was registered
 * under. Callers use it in three steps: register a plugin with a context, query GetRegistrations
 * with their own context to list matching entries, then pass a returned Registration to Activate.
 * All access goes through the one Manager behind ManagerHolder.Instance, and every read or change
 * of the record list and id counter happens under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Suite.Device.Plugins
{
    /// <summary>
    /// Manager is internal, so other assemblies reach the single shared instance only through this
    /// IManager property; the static initializer creates it once.
    /// </summary>
    public class ManagerHolder
    {
        private static Manager instance_ = new Manager();
        public static IManager Instance => instance_;
    }

    public enum PluginType
    {
        DeviceEditor,
        ChannelEditor,
    }

    /// <summary>
    /// This is both the key a plugin is registered under and the argument handed to the plugin on
    /// activation; as a struct it is copied into each record.
    /// </summary>
    public struct ActivationContext
    {
        public PluginType           Type { get; set; }
        public Interfaces.IDevice   Device;
        public Interfaces.ISensor   Sensor;
        public Motor.Interface.IMotorDevice MotorDevice;
    }

    /// <summary>
    /// GetRegistrations builds these, reading Title and IconUri from the plugin at query time.
    /// </summary>
    public struct Registration
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public PluginType Type { get; set; }
        public Uri IconUri { get; set; }
    }

    // Interface for the instance of the Manager instance
    public interface IManager
    {
        bool RegisterPlugin(ActivationContext context, IPlugin plugin, out int registrationId);
        bool UnregisterPlugin(int registrationId);

        IEnumerable<Registration> GetRegistrations(ActivationContext context);
        bool Activate(Registration registration, ActivationContext context);
    }

    // Plugin manager
    class Manager : IManager
    {
        private class Record
        {
            public int              RegistrationId;
            public ActivationContext Context;
            public IPlugin          Plugin;
        }

        private object          stateMonitor_ = new object();
        private IList<Record>   records_ = new List<Record>();
        /// <summary>
        /// Ids start at 0 and only grow, so a removed id is never handed out again: registering
        /// three plugins gives 0, 1 and 2, and after removing 1 the next registration gets 3.
        /// </summary>
        private int             nextId_ = 0; 

        public bool RegisterPlugin(ActivationContext context, IPlugin plugin, out int registrationId)
        {
            CheckContext(context);

            lock (stateMonitor_)
            {
                var id = nextId_;
                var r = new Record
                {
                    RegistrationId  = id,
                    Context         = context,
                    Plugin          = plugin
                };
                records_.Add(r);

                nextId_++;
                registrationId = id;
            }
            return true;
        }

        public bool UnregisterPlugin(int registrationId)
        {
            var result = false;
            lock (stateMonitor_)
            {
                // Ids are unique, so at most one record matches; an unknown or already removed id
                // leaves the list unchanged and returns false.
                var record = records_.FirstOrDefault(r => r.RegistrationId == registrationId);
                if (record != null)
                {
                    records_.Remove(record);
                    result = true;
                }
            }

            return result;
        }

        public IEnumerable<Registration> GetRegistrations(ActivationContext context)
        {
            lock (stateMonitor_)
            {
                // ToList runs the query while the lock is held; a deferred query would instead
                // enumerate records_ after the lock is released.
                return records_.Where(r => EqualRegistration(context, r.Context)).
                    Select(r => new Registration
                    {
                        Id      = r.RegistrationId,
                        Title   = r.Plugin.Title,
                        Type    = r.Context.Type,
                        IconUri = r.Plugin.IconUri
                    }).ToList();
            }
        }

        public bool Activate(Registration registration, ActivationContext context)
        {
            var result = false;
            IPlugin plugin = null;

            lock (stateMonitor_)
            {
                // Only registration.Id is used; the given context goes to the plugin without being
                // compared with the stored one.
                var record = records_.FirstOrDefault(r => r.RegistrationId == registration.Id);
                if (record != null) plugin = record.Plugin;
            }

            // The plugin runs outside the lock, so other threads can use the manager while it
            // works.
            plugin?.Activate(context);

            return result;
        }

        private static void CheckContext(ActivationContext context)
        {
        }

        /// <summary>
        /// A null device or sensor on either side acts as a wildcard. Example: a registration with
        /// Device null matches every device of the same type, while two non-null devices must be
        /// the same reference. MotorDevice must be the same reference on both sides, so a motor's
        /// plugin is found for that motor only and never for a context without a motor.
        /// </summary>
        private static bool EqualRegistration(ActivationContext value1, ActivationContext value2)
        {
            if (value1.Type != value2.Type) return false;

            if (value1.MotorDevice != value2.MotorDevice) return false;

            // Example: a stored context {ChannelEditor, Device null, Sensor S} against a query
            // {ChannelEditor, Device D, Sensor S} matches: the types and motors agree, the device
            // test is skipped because one side is null, and the sensors are the same reference.
            if (   value1.Device != null && value2.Device != null 
                && (value1.Device != value2.Device)) return false;

            if (   value1.Sensor != null && value2.Sensor != null 
                && value1.Sensor != value2.Sensor) return false;

            return true;
        }
    }

    // Plugin interface
    public interface IPlugin
    {
        bool Activate(ActivationContext context);

        string  Title { get; }
        Uri     IconUri { get; }
    }
}
