/*
 * Motor motion states; MovingTo and MovingBy line up with IMotorRecord's CanMoveTo and CanMoveBy.
 */
namespace TelvaLio.Services.Motor
{
    public enum MotorStatusType
    {
        Stopped,
        Started,
        MovingTo,
        MovingBy
    }
}
