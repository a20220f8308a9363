/*
 * Entity for ExperimentDB.ExpressionCalibrations, with the same properties as
 * CommonExpressionCalibration: an expression string and unit per sensor.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class ExpressionCalibration
    {
        public long Id { get; set; }
        public long SensorId { get; set; }
        public long TimeCreated { get; set; }
        public string Expression { get; set; }
        public long CommentId { get; set; }
        public string Unit { get; set; }
    }
}
