/*
 * Describes the contract for working with one selected motor out of those found by a device scan.
 * It covers discovery, relative, absolute and free moves, homing, aborting, and starting or
 * stopping the position stream. Velocity and acceleration limits and defaults are nullable.
 * Movement is reported through events for motion start and stop, position changes, and each new
 * target position.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Motor.Events;
using Suite.Device.Motor.Interface;

namespace MotorTool.Models
{
    public interface IMotorModel
    {
        IMotorDevice MotorDevice { get; set; }
        IEnumerable<IMotorDevice> ConnectedMotorDevices { get; set; }
        int TargetPosition { get; set; }
        long Velocity { get; set; }
        long Acceleration { get; set; }
        void MoveUp(int length, bool isAbortMotionEnabled);
        void MoveDown(int length, bool isAbortMotionEnabled);
        void GoToDepth(int newDepth, bool isAbortMotionEnabled);
        void DefineHome();
        void GoHome();
        void Abort();
        void StartStream();
        void StopStreaming();
        IEnumerable<IMotorDevice> FindDevices();
        event EventHandler<MotorEventArgs> MotionStarted;
        event EventHandler<MotorEventArgs> MotionStopped;
        event EventHandler<EventArgs> OnPositionChanged;
        event EventHandler<EventArgs> UpdateTargetPosition;
        void FreeMoveStart(int length);
        int? AccelerationMaximum { get; }
        int? AccelerationMinimum { get; }
        int? AccelerationDefault { get; }
        string AccelerationText { get; }
        int? VelocityMinimum { get; }
        int? VelocityMaximum { get; }
        int? VelocityDefault { get; }
        string VelocityText { get; }
    }
}
