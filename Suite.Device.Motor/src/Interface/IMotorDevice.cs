/*
 * Contract shared by motor devices: identity and descriptions, velocity and acceleration ranges
 * with display labels, the current axis, mode and position, motion commands, homing, position
 * streaming and an identification LED. Motion state is reported through plain EventHandler events,
 * and GetCommunicator exposes the underlying link, which ManualMotorDevice returns as null.
 */
using System.Windows.Media;

using Suite.Device.Enums;
using Suite.Device.Motor.Enums;
using Suite.Device.Interfaces;

namespace Suite.Device.Motor.Interface
{
    public interface IMotorDevice : ICOMDevice
    {
        long Id { get; set; }
        string Name { get; }
        void SetLedColor(SolidColorBrush color);
        int AccelerationMaximum { get; }
        int AccelerationMinimum { get; }
        int AccelerationDefault { get; }
        string AccelerationText { get; }
        int VelocityMaximum { get; }
        int VelocityMinimum { get; }
        int VelocityDefault { get; }
        string VelocityText { get; }

        SolidColorBrush MotorLed { get; set; }

        MotorAxis Axis { get; set; }

        long Velocity { get; set; }

        long Acceleration { get; set; }

        int Position { get; set; }

        MotorMode MotorMode { get; set; }

        ICommunicator GetCommunicator();

        event System.EventHandler MotionStarted;
        event System.EventHandler EmergencyStop;
        event System.EventHandler MotionStopped;
        event System.EventHandler PositionChanged;

        event System.EventHandler MotorChannelLedColorChanged;

        bool IsAbortMotionEnabled { get; set; }
        string DeviceDescription { get; set; }
        string ShortDescription { get; set; }

        void EchoOn();

        void EchoOff();

        /// <summary>
        /// ManualMotorDevice returns 1 for every distance.
        /// </summary>
        int ConvertFromDistanceToTime(int distance);

        long GetVelocity();

        void DefineVelocity(long velocity);

        long GetAcceleration();

        void DefineAcceleration(long acceleration);

        void MoveRelative(int length, bool isAbortMotionEnabled);

        void MoveAbsolute(int length, bool isAbortMotionEnabled);

        /// <summary>
        /// ManualMotorDevice divides depth by the cosine of sensorAngle, given in degrees, so a
        /// tilted sensor travels farther than the vertical depth.
        /// </summary>
        void MoveAbsoluteWithAngle(int depth, int sensorAngle, bool isAbortMotionEnabled);
        void DefineHome();

        void GoHome();

        void StartPositionStream();

        void AbortMotion();

        void StartFreeMove(int speed);

        void StartIdentificationBlink();

        /// <summary>
        /// ManualMotorDevice answers false, and its StartIdentificationBlink does nothing.
        /// </summary>
        bool HasIdentificationLED();
    }
}
