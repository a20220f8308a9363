/*
 * Wraps a single motor device as a message payload, fixed at construction.
 */
using Suite.Device.Motor.Interface;

namespace MotorTool.Messages
{
    public class SelectedMotorMessage
    {
        public SelectedMotorMessage(IMotorDevice motorDevice) => MotorDevice = motorDevice;

        public IMotorDevice MotorDevice { get; private set; }
    }
}
