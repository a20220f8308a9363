/*
 * Extends the general communicator with PositionChanged and StatusChanged events and with per-axis
 * calls to start and stop position streaming.
 */
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Events;

namespace Suite.Device.Motor.Interface
{
    public interface IMotorCommunicator : ICommunicator
    {
        event EventHandlers.PositionEventHandler PositionChanged;

        event EventHandlers.StatusEventHandler StatusChanged;

        void StartStreaming(MotorAxis axis);

        void StopStreaming(MotorAxis axis);
    }
}
