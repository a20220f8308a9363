/*
 * Extends the general communicator contract with motor position and status events and with
 * streaming control for each axis.
 */
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.MotorPI.Events;

namespace Suite.Device.MotorPI.Interface
{
    public interface IMotorCommunicator : ICommunicator
    {
        event EventHandlers.PositionEventHandler PositionChanged;
        event EventHandlers.StatusEventHandler StatusChanged;
        /// <summary>
        /// Start and stop each take a single axis.
        /// </summary>
        void StartStreaming(MotorAxis axis);
        void StopStreaming(MotorAxis axis);
    }
}
