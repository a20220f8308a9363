/*
 * Turns each device request into a JSON command string. Every method creates one package object
 * and serializes it with Json.NET, which writes the public fields as keys in declaration order,
 * e.g. GetSetHomeCommand(3) gives {"set_home":[3.0]} because that package holds the channel in a
 * double array. The builder keeps no state apart from a disposal flag, so one instance can build
 * any number of commands in any order. MotorDeviceEnumerator pairs each command it sends with a
 * CommandReader that parses the reply into the same package type.
 */
using Newtonsoft.Json;
using System;

namespace Suite.Device.QuavaRix.Driver
{
    public class CommandBuilder : IDisposable
    {
        public string GetSerialCommand()
        {
            var commandPackage = new SerialPackage();

            return JsonConvert.SerializeObject(commandPackage);
        }

        /// <summary>
        /// Asks for name, serial, hardware and firmware versions, channel count and axis in one
        /// request; the empty arrays and getaxis [1] are sent as they stand.
        /// </summary>
        public string GetDeviceDetailsCommand()
        {
            var commandPackageOri = new DevicePackage();

            return JsonConvert.SerializeObject(commandPackageOri);
        }

        public string GetChannelAxisCommand(int channel)
        {
            var commandPackage = new ChannelAxisPackage(channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        /// <summary>
        /// Sends only the getdevicename key, {"getdevicename":""}; MotorDeviceEnumerator uses it as
        /// a short probe for whether a controller answers at all.
        /// </summary>
        public string DummyGetDeviceDetailsCommand()
        {
            var commandPackage = new DummyDevicePackage();

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetPositionCommand(int channel)
        {
            var commandPackage = new GetPositionPackage(channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetChannelsCommand()
        {
            var commandPackage = new ChannelsPackage();

            return JsonConvert.SerializeObject(commandPackage);
        }

        /// <summary>
        /// The package puts the channel first and the length second, so (12.5, 2) becomes
        /// {"move_abs":[2.0,12.5]}; the relative move uses the same layout.
        /// </summary>
        public string GetMoveAbsCommand(double length, int channel)
        {
            var commandPackage = new MoveAbsPackage(length,channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetMoveRelCommand(double length, int channel)
        {
            var commandPackage = new MoveRelPackage(length, channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetAbortCommand(int channel)
        {
            var commandPackage = new AbortPackage(channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        /// <summary>
        /// Serializes as channel then axis text, e.g. ("X", 1) gives {"setaxis":[1,"X"]}.
        /// </summary>
        public string SetAxisCommand(string ax,int channel)
        {
            var commandPackage = new SetAxisPackage(ax,channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string DefineAccelerationCommand(double acceleration, int channel)
        {
            var commandPackage = new DefineAccelerationPackage(acceleration, channel);

            return JsonConvert.SerializeObject(commandPackage);
        }
        public string DefineVelocityCommand(double velocity, int channel)
        {
            var commandPackage = new DefineVelocityPackage(velocity, channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetChannelLedColorCommand(int channel)
        {
            var commandPackage = new ChannelLedColorPackage(channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetSetChannelLedColorCommand(int channel,int R,int G,int B)
        {
            var commandPackage = new SetChannelLedColorPackage(channel, R, G, B);

            return JsonConvert.SerializeObject(commandPackage);
        }
        
        public string GetSetHomeCommand(int channel)
        {
            var commandPackage = new SetHomePackage(channel);

            return JsonConvert.SerializeObject(commandPackage);
        }

        public string GetSettingsCommand(int channel)
        {
            var commandPackage = new SettingsPackage(channel);

            return JsonConvert.SerializeObject(commandPackage);
        }


        #region IDisposable Support
        /// <summary>
        /// Read only by Dispose(bool), so later Dispose calls change nothing; the command methods
        /// do not check it.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
