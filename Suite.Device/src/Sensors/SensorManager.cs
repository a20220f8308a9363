/*
 * Keeps a registry mapping sensor type ids to factories and creates sensors from it. On first use
 * of the class, the static constructor scans the already loaded assemblies whose name contains
 * "Suite.Device" for concrete ISensor types and calls each one's static non-public RegisterType
 * method with a Registrar, which adds a record to the singleton Instance. CreateLoadTimeSensor
 * then builds sensors through a registered factory, falling back to a plain Sensor for unknown
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.Sensors
{
    public class SensorManager
    {
        private static SensorManager _instance;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static SensorManager()
        {
            var type = typeof(ISensor);
            var types =
                AppDomain.CurrentDomain
                    .GetAssemblies()
                    .Where(n => n.FullName.Contains("Suite.Device"))
                    .SelectMany(s =>
                    {
                        // An assembly whose types cannot all be loaded contributes none of them;
                        // the empty array is returned after the warning.
                        Type[] assemblyTypes = {};
                        try
                        {
                            assemblyTypes = s.GetTypes();
                        }
                        catch (System.Reflection.ReflectionTypeLoadException e)
                        {
                            Log.Warn(e.Message);
                        }
                        return assemblyTypes;
                    })
                    .Where(p => IsSensorType(type, p));

            Registrar registrar = new Registrar();

            foreach (var subtype in types)
            {
                var methodInfo = subtype.GetMethod("RegisterType", BindingFlags.Static | BindingFlags.NonPublic);
                // Types without such a method are skipped; an exception thrown by RegisterType
                // leaves the static constructor as a TypeInitializationException.
                methodInfo?.Invoke(null, new object[] { registrar });
            }
        }

        /// <summary>
        /// A type that this runtime cannot set up (its base or a field type lives in an assembly it
        /// lacks) is passed over like the types of an assembly that fails to load.
        /// </summary>
        private static bool IsSensorType(Type sensorType, Type type)
        {
            try
            {
                // ISensor itself and abstract bases pass IsAssignableFrom and are excluded here.
                return sensorType.IsAssignableFrom(type) && !type.IsInterface && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// The Registrar calls this while the static constructor runs, so the records are filled in
        /// before any outside caller gets the instance.
        /// </summary>
        public static SensorManager Instance => _instance ?? (_instance = new SensorManager());

        private readonly IList<Record> _records = new List<Record>();

        private SensorManager()
        {
        }

        class Record
        {
            public string TypeId;
            public Type Type;
            public LoadTimeFactory Factory;
        }

        class Registrar : ISensorRegistrar
        {
            public void Register(string typeId, LoadTimeFactory factory, Type type)
            {
                Instance.RegisterType(typeId, factory, type);
            }
        }

        public string FindTypeId(Type type)
        {
            // Exact type match only; returns null when the type was never registered.
            return _records.Where(delegate (Record record)
            {
                return record.Type == type;
            }).Select(delegate (Record record)
            {
                return record.TypeId;
            }).FirstOrDefault();

        }

        /// <summary>
        /// Create a runtime instance of ISensor based on typeId.  
        /// </summary>
        /// <returns>The new ISensor if one is available, otherwise null</returns>
        public ISensor CreateLoadTimeSensor(string typeId, CalibrationType calibrationType, int sensorNo)
        {
            Record record;
            if (TryFindById(typeId, out record))
            {
                // calibrationType is used only on the fallback path below; a registered factory
                // receives just the sensor number.
                return record.Factory(sensorNo);
            }
            // Unknown ids yield a base Sensor with limit 0 and the requested calibration type.
            return new Sensor(sensorNo, 0) { CalibrationType = calibrationType };
        }

        void RegisterType(string typeId, LoadTimeFactory factory, Type type)
        {
            Record found;
            // A duplicate id is rejected before the null-factory check, so each type id maps to
            // one factory.
            if (TryFindById(typeId, out found))
            {
                throw new ArgumentException("Already registered");
            }
            if (factory == null)
            {
                throw new ArgumentException("factory may not be null");
            }
            Record record = new Record { TypeId = typeId, Factory = factory, Type = type };
            _records.Add(record);
        }

        bool TryFindById(string id, out Record record)
        {
            foreach (Record candidateRecord in _records)
            {
                // Linear scan with ordinal string equality; the first match wins.
                if (candidateRecord.TypeId == id)
                {
                    record = candidateRecord;
                    return true;
                }
            }
            record = null;
            return false;
        }
    }
}
