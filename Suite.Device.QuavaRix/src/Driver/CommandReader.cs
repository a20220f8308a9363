/*
 * Turns device JSON text into package objects. The type-based Reader first patches known tokens in
 * the text, then deserializes into whichever of a fixed set of package types matches the requested
 * type; any other type yields an empty SerialPackage. Parse failures are counted and logged, and
 * the method then returns null. The instance-based overload skips the text patching and
 * deserializes straight into the given package's runtime type. Both overloads lock on the reader,
 * so calls on one instance run one at a time.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Suite.Device.QuavaRix.Driver;
using System;

namespace Suite.Device.QuavaRix.Driver
{
    public class CommandReader : IDisposable
    {
        #region Logger
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Fields
        /// <summary>
        /// Counts failed parses over the reader's lifetime and is only used to number the error log
        /// lines.
        /// </summary>
        private int jsonErrorCounter = 0;
        private bool disposedValue;
        #endregion

        #region Methodes
        public IPackage Reader(Type type, string _json)
        {
            string json;
            IPackage mover = null;
            // "-inf" becomes NaN and "(null)" is deleted before parsing. A null _json stays null
            // through both ?. chains; for a listed type it then throws inside the try and ends as
            // a null result.
            json = _json?.Replace("-inf", "NaN").Replace("(null)", "");
            // A carriage return followed by a quote becomes quote plus closing bracket, and an
            // opening bracket is put before "UREA, so text between them is wrapped in square
            // brackets.
            json = json?.Replace("\r\"", "\"]").Replace("\"UREA", "[\"UREA");
            lock (this)
            {
                try
                { 
                    if (type == typeof(DevicePackage))
                    {
                        // Every quoted z, x or y in either case becomes a bare number (z=0, x=1,
                        // y=2), keys and values alike; for example {"axis":"X"} becomes
                        // {"axis":1}.
                        json = json.Replace("\"z\"", "0").Replace("\"y\"", "2").Replace("\"x\"", "1").Replace("\"Z\"", "0").Replace("\"Y\"", "2").Replace("\"X\"", "1");
                        mover = JsonConvert.DeserializeObject<DevicePackage>(json);
                    }
                    else if (type == typeof(SettingsPackage))
                    {
                        mover = JsonConvert.DeserializeObject<SettingsPackage>(json);
                    }
                    else if (type == typeof(GetPositionPackage))
                    {
                        mover = JsonConvert.DeserializeObject<GetPositionPackage>(json);
                    }
                    else if (type == typeof(MoveAbsPackage))
                    {
                        mover = JsonConvert.DeserializeObject<MoveAbsPackage>(json);
                    }
                    else if (type == typeof(MoveRelPackage))
                    {
                        mover = JsonConvert.DeserializeObject<MoveRelPackage>(json);
                    }
                    else if (type == typeof(ChannelLedColorPackage))
                    {
                        mover = JsonConvert.DeserializeObject<ChannelLedColorPackage>(json);
                    }
                    else if (type == typeof(SetChannelLedColorPackage))
                    {
                        mover = JsonConvert.DeserializeObject<SetChannelLedColorPackage>(json);
                    }
                    else if (type == typeof(AbortPackage))
                    {
                        mover = JsonConvert.DeserializeObject<AbortPackage>(json);
                    }
                    else if (type == typeof(DefineVelocityPackage))
                    {
                        mover = JsonConvert.DeserializeObject<DefineVelocityPackage>(json);
                    }
                    else if (type == typeof(DefineAccelerationPackage))
                    {
                        mover = JsonConvert.DeserializeObject<DefineAccelerationPackage>(json);
                    }
                    else if (type == typeof(SerialPackage))
                    {
                        mover = JsonConvert.DeserializeObject<SerialPackage>(json);
                    }
                    else if (type == typeof(ChannelsPackage))
                    {
                        mover = JsonConvert.DeserializeObject<ChannelsPackage>(json);
                    }
                    else if (type == typeof(ChannelAxisPackage))
                    {
                        // Same axis rewrite as for DevicePackage.
                        json = json.Replace("\"z\"", "0").Replace("\"y\"", "2").Replace("\"x\"", "1").Replace("\"Z\"", "0").Replace("\"Y\"", "2").Replace("\"X\"", "1");
                        mover = JsonConvert.DeserializeObject<ChannelAxisPackage>(json);
                    }
                    else
                    {
                        //We use the serial package for reading an object that is of no need for the device driver (error status)
                        mover = new SerialPackage() { getserial = "" };
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed, so mover stays null for the caller.
                    jsonErrorCounter++;
                    Log.Error(ex.ToString());
                    Log.Error(jsonErrorCounter.ToString() + ": Type: " + type.ToString() +"  -  JSON: " + json);
                }
            }
            return mover;
        }

        /// <summary>
        /// Unlike the other overload, this one does no token patching and catches nothing. A null
        /// type_package or unparsable json throws to the caller.
        /// </summary>
        public IPackage Reader(IPackage type_package, string json)
        {
            JObject jsonObject;
            lock (this)
            {
                jsonObject = new JObject();
                // Parses into the runtime type of the given package and casts the result to IPackage.
                return (IPackage)JsonConvert.DeserializeObject(json, type_package.GetType());
            }
        }
        #endregion

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag, since the reader holds nothing to release.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Tells the runtime not to run a finalizer for this object.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
