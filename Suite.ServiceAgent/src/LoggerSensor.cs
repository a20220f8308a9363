/*
 * Mirrors a LoggerSensor link row as written by CreateLoggerSensor.
 */
namespace Suite.ServiceAgent
{
    public class LoggerSensor
    {
        public long Id { get; set; }
        public long LoggerId { get; set; }
        public long SensorId { get; set; }
    }
}
