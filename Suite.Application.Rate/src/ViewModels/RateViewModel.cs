/*
 * Tracks the measuring state and, when an experiment starts, posts one instrument comment per
 * Firesting V2 device through the shared messenger. The constructor registers both handlers, so
 * the view model reacts only to messages sent after it is built. AppMode is read from the
 * infrastructure on each access rather than stored.
 */
#region Using Directives

using System;
using Suite.Application.Common;
using Suite.Device;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;

using Suite.Utilities;
using Applications = System.Windows.Application;

#endregion

namespace Suite.Application.Rate.ViewModels
{
  public class RateViewModel : ViewModelBase, IApplicationViewModel
  {

    #region FIELDS
    private bool _isMeasuring;
    private readonly IAppInfrastructure _appInfrastructure;
    #endregion

    #region PROPERTIES

    public AppMode AppMode
    {
      get { return _appInfrastructure.AppMode; }
    }

    public bool IsMeasuring
    {
      get { return _isMeasuring; }
      // The setter raises change notification on every assignment, even when the value is
      // unchanged.
      protected set
      {
        _isMeasuring = value;
        OnPropertyChanged(() => IsMeasuring);
      }
    }
    #endregion

    #region CONSTRUCTION
    
    public RateViewModel(IAppInfrastructure appInfrastructure)
    {
      _appInfrastructure = appInfrastructure;
      _appInfrastructure.Messenger.Register<MsgMeasuringStateChanged>(this,MeasuringStateChanged);
      _appInfrastructure.Messenger.Register<MsgStartExperiment>(this, CommentExperiment);
    }

    #endregion

    #region METHODS

    public void CommentExperiment(MsgStartExperiment message)
    {
      foreach (var item in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
      {

        // This is an exact type match, so subclasses of FirestingDeviceV2 and all other device
        // types add no comment.
        if (item.Device.GetType() == typeof(Device.Firesting.FirestingDeviceV2))
        {
          // An EEPROM serial of "0" blanks the sensor type and shows n/a as the optode number;
          // otherwise underscores in the sensor type name become hyphens.
          string opsensor = ((Device.Firesting.FirestingDeviceV2)item.Device).EepromSerialNumber == "0" ? "" : ((Device.Firesting.FirestingDeviceV2)item.Device).OptoSensorType.ToString().Replace('_','-');
          string epromsn = ((Device.Firesting.FirestingDeviceV2)item.Device).EepromSerialNumber == "0" ? "n/a" : ((Device.Firesting.FirestingDeviceV2)item.Device).EepromSerialNumber;

          // Placeholders are out of argument order. Serial "S", EEPROM "0", channel 1 and port
          // "COM3" give "Device: Channel: Op 1, Serial#: S, Optode#: n/a,  (COM3)".
          string testcomment = String.Format("Device: Channel: {2}, Serial#: {0}, Optode#: {1}, {4} ({3})", ((Device.Firesting.FirestingDeviceV2)item.Device).SerialNumber, epromsn, "Op " + ((Device.Firesting.FirestingDeviceV2)item.Device).DisplayChannelNumber, ((Device.Firesting.FirestingDeviceV2)item.Device).ConnectionPort, opsensor);


          // Each matching device sends its own comment, stamped with SteadyClock.Now and typed
          // CommentType.Instruments.
          _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, testcomment, CommentType.Instruments, -1));
        }

      }
    }

    private void MeasuringStateChanged(MsgMeasuringStateChanged message)
    {
      IsMeasuring = message.IsMeasuring;
    }
    #endregion
  }
}
