/*
 * Entity for CommonDBEntities.CommonExpressionCalibrations, same shape as ExpressionCalibration:
 * an expression string and unit per sensor, with a non-nullable CommentId.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonExpressionCalibration
    {
        public long Id { get; set; }
        public long SensorId { get; set; }
        public long TimeCreated { get; set; }
        public string Expression { get; set; }
        public long CommentId { get; set; }
        public string Unit { get; set; }
    }
}
