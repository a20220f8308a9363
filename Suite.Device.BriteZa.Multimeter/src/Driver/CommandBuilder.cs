/*
 * Turns each device request into a JSON command string: every Get...Command method builds one
 * package object from its arguments and hands it to Json.NET's JsonConvert.SerializeObject with
 * default settings, so the result is unindented and includes null members. The methods share no
 * state and depend on no call order, so one builder can produce any sequence of commands. Values
 * the caller supplies, such as channel numbers, periods and calibration data, pass straight into
 * the package constructors with no checks here. The only field is the dispose flag, and none of
 * the builder methods read it.
 */
using System;
using Newtonsoft.Json;
using Suite.Device.Enums;

namespace Suite.Device.BriteZa.Multimeter.Driver
{
    public class CommandBuilder : IDisposable
    {
        #region IDisposable Support
        /// <summary>
        /// Set once by Dispose(bool); the command methods never read it, so a disposed builder
        /// still returns commands.
        /// </summary>
        private bool disposedValue = false;

        public string GetSerialCommand()
        {
            SerialPackage sp = new SerialPackage();
            // The package's public members and their initial values become the JSON object that is
            // returned.
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetDeviceDetailsCommand()
        {
            DevicePackage sp = new DevicePackage();
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetDataCommand()
        {
            // DataPackage's field initialisers make up this request: its numeric arrays are null,
            // the strings are empty, phi is NaN, getactivechannels is an empty array and OPTO
            // holds one preset entry.
            DataPackage sp = new DataPackage();
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetChannelsCommand()
        {
            ChannelsPackage sp = new ChannelsPackage();
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetAnalogChannelCommand(AnalogChannelsPackage.AnalogChannel channel)
        {
            // channel here is the nested AnalogChannel enum, not an int as in the other
            // per-channel methods.
            AnalogChannelsPackage sp = new AnalogChannelsPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        /// <summary>
        /// This overload takes the activate flag; the parameterless overload below uses
        /// ActivateAnalogInPackage's default constructor instead.
        /// </summary>
        public string GetActivateAnalogChannelCommand(bool activate)
        {
            ActivateAnalogInPackage sp = new ActivateAnalogInPackage(activate);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetActivateAnalogChannelCommand()
        {
            ActivateAnalogInPackage sp = new ActivateAnalogInPackage();
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetSetAnalogInCommand(AnalogChannelsPackage.AnalogChannel channel,bool enabled)
        {
            SetAnalogInChannelPackage sp = new SetAnalogInChannelPackage(channel, enabled);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetCommonSettingsCommand(int channel)
        {
            CommonSettingsPackage sp = new CommonSettingsPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetSettingsCommand(int channel)
        {
            SettingsPackage sp = new SettingsPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetCalibrationCommand(int channel, BriteZaCalibration calibration)
        {
            // GetSetEepromCommand builds the same CalibrationPackage type from the same two
            // arguments.
            CalibrationPackage sp = new CalibrationPackage(channel,calibration);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }


        public string GetEepromCommand(int channel)
        {
            EepromPackage sp = new EepromPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetSensorSerialCommand(int channel)
        {
            SensorSerialPackage sp = new SensorSerialPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetSensorTypeCommand(int channel)
        {
            SensorTypePackage sp = new SensorTypePackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        /// <summary>
        /// The single-argument StoxPackage constructor is used here; the four-argument overload
        /// further down also passes stoxon, stoxoff and persist.
        /// </summary>
        public string GetStoxCommand(int channel)
        {
            StoxPackage sp = new StoxPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetSetStoxCommand(int channel, int stoxon, int stoxoff, bool active)
        {
            // Unlike the four-argument GetStoxCommand, this one builds a SetStoxPackage and takes
            // its last argument as a bool rather than an int persist value.
            SetStoxPackage sp = new SetStoxPackage(channel, stoxon, stoxoff, active);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetStoxOnCommand(int channel, bool active)
        {
            StoxOnPackage sp = new StoxOnPackage(channel, active);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetStoxCommand(int channel, int stoxon, int stoxoff, int persist)
        {
            StoxPackage sp = new StoxPackage(channel, stoxon, stoxoff, persist);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetAnalogOutCommand(int channel, bool active)
        {
            AnalogOutPackage sp = new AnalogOutPackage(channel, active);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }
        
        public string GetSetAnalogOutTemperatureCommand(int channel, bool analogOutTemperatureCal)
        {
            SetAnalogOutTemperaturePackage sp = new SetAnalogOutTemperaturePackage(channel, analogOutTemperatureCal);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetSetAnalogOutPressureCommand(int channel, bool analogOutPressureCal)
        {
            SetAnalogOutPressurePackage sp = new SetAnalogOutPressurePackage(channel, analogOutPressureCal);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetAnalogOutCalibratedCommand(int channel)
        {
            AnalogOutCalibratedPackage sp = new AnalogOutCalibratedPackage(channel);
            // Returns the serialized string directly; this method and the ones below skip the
            // local variable but produce the string the same way.
            return JsonConvert.SerializeObject(sp);
        }

        public string GetAnalogOutModesCommand(int channel)
        {
            GetAnalogOutModesPackage sp = new GetAnalogOutModesPackage(channel);    // Read out analog modes
            return JsonConvert.SerializeObject(sp);    
        }

        
        public string GetSetAnalogOutCalibratedCommand(int channel, bool active, double offset, double slope)
        {
            // active, offset and slope are passed on as given; nothing here checks that slope is
            // non-zero or finite.
            SetAnalogOutCalibratedPackage sp = new SetAnalogOutCalibratedPackage(channel, active, offset, slope);
            return JsonConvert.SerializeObject(sp);
        }
        
        public string GetChannelCommand(int channel)
        {
            ChannelPackage sp = new ChannelPackage(channel);
            string command = JsonConvert.SerializeObject(sp);
            return command;
        }

        public string GetPolarisationCommand(int channel,int pol) 
        {
            // pol is an int passed through unchecked, so any value, including a negative one,
            // reaches the package constructor.
            PolarisationPackage sp = new PolarisationPackage(channel,  pol);
            return JsonConvert.SerializeObject(sp);
        }

        /// <summary>
        /// Read counterpart of GetPolarisationCommand: only the channel is sent, through
        /// GetPolarisationPackage.
        /// </summary>
        public string GetReadPolarisationCommand(int channel)
        {
            GetPolarisationPackage sp = new GetPolarisationPackage(channel);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetPreAmpCommand(int channel, int preamp) 
        {
            // preamp is passed through unchecked; GetReadPreAmpCommand below is the read
            // counterpart and takes only the channel.
            PreAmpPackage sp = new PreAmpPackage(channel,  preamp);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetReadPreAmpCommand(int channel)
        {
            GetPreAmpPackage sp = new GetPreAmpPackage(channel);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetSetEepromCommand(int channel, BriteZaCalibration cal)
        {
            CalibrationPackage sp = new CalibrationPackage(channel, cal);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetSetEepromOptodeCommand(int channel, BriteZaTwoPointCalibration cal)
        {
            // Same pattern as GetSetEepromCommand, but a BriteZaTwoPointCalibration goes into
            // CalibrationOptodePackage.
            CalibrationOptodePackage sp = new CalibrationOptodePackage(channel, cal);
            return JsonConvert.SerializeObject(sp);
        }
        
        /// <summary>
        /// Carries two raw int values for one channel instead of a calibration object.
        /// </summary>
        public string GetSetEepromCommandSingle(int channel, int value1, int value2)
        {
            SetEepromSinglePackage sp = new SetEepromSinglePackage(channel, value1, value2);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetSetOptoPeriodCommand(int seconds)
        {
            // seconds is not range-checked here; zero or negative values go into OptoPeriodPackage
            // as given.
            OptoPeriodPackage sp = new OptoPeriodPackage(seconds);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetOptoWriteCommand(int field, int value)
        {
            // field and value go into OptoWritePackage as given, with no check here.
            OptoWritePackage sp = new OptoWritePackage(field, value);
            return JsonConvert.SerializeObject(sp);
        }

        /// <summary>
        /// The low and high calibration methods take the same repetitions and restS pair and differ
        /// only in the package type they serialize.
        /// </summary>
        public string GetOptoCalibrateLowCommand(int repetitions, int restS)
        {
            OptoCalibrateLowPackage sp = new OptoCalibrateLowPackage(repetitions, restS);
            return JsonConvert.SerializeObject(sp);
        }

        public string GetOptoCalibrateHighCommand(int repetitions, int restS)
        {
            OptoCalibrateHighPackage sp = new OptoCalibrateHighPackage(repetitions, restS);
            return JsonConvert.SerializeObject(sp);
        }

        /// <summary>
        /// Takes no arguments and, unlike the other methods, is named after the package type it
        /// serializes rather than with a Get...Command name.
        /// </summary>
        public string OptoCalibrateResultPackage()
        {
            OptoCalibrateResultPackage sp = new OptoCalibrateResultPackage();
            return JsonConvert.SerializeObject(sp);
        }

        #region IDisposable Support
        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Only flips the flag; there is nothing to release, and a second call finds the flag
            // already set and does nothing.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // CommandBuilder declares no finalizer, so this call only matters for a subclass that
            // adds one.
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
    }
}
