/*
 * Read-only view of one deployment. It gives the deployment's identity, how it ended as a Result
 * value, its sequence name, its timestamp, its data size and the files it produced.
 */
using System.Collections.Generic;
using System;

namespace TelvaLio.Services.Deployments
{
    public enum Result
    {
        None,
        Completed,
        Interrupted,
        TimedOut,
        Crashed,
        Stalled
    }

    public interface IDeploymentRecord
    {
        int Id { get; }
        string Name { get; }
        Result Result { get; }
        string SequenceName { get; }
        DateTime Timestamp { get; }
        int DataSize { get; }
        string FilePrefix { get; }
        IEnumerable<DeploymentFile> Files { get; }
    }
}
