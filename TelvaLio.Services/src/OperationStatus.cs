namespace TelvaLio.Services
{
    public enum OperationStatus
    {
        /// <summary>
        /// Everything executed without incident.
        /// </summary>
        OK,
        /// <summary>
        /// The operation requested was not established in the service (according to the comms layer).
        /// </summary>
        NotFound,
        /// <summary>
        /// The operation was rejected for failing a preflight check before execution.
        /// This includes the validation of parameters or requests which could only cause errors.
        /// </summary>
        Illegal,
        /// <summary>
        /// An unexpected error occured during a sequence of service operations.
        /// </summary>
        RuntimeError,
        /// <summary>
        /// Raised as OperationLogicException when a reply lacks expected content, such as a missing
        /// streamPort.
        /// </summary>
        LogicError
    }
}
