using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>Every test that opens serial ports: the drivers scan every port, so these run one at a time.</summary>
    [CollectionDefinition("Serial", DisableParallelization = true)]
    public class SerialCollection
    {
    }

    /// <summary>A device stand-in of stubs/ on a pseudo-terminal linked as /dev/ttyUSB&lt;n&gt;; disposing it ends it and removes the link.</summary>
    public sealed class SerialStandIn : IDisposable
    {
        private readonly Process process;

        public string Port { get; }

        public SerialStandIn(string script, string arguments = "")
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            var info = new ProcessStartInfo("python3", $"-u \"{Path.Combine(root, "stubs", script)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            process = Process.Start(info);
            Port = process.StandardOutput.ReadLine();
            if (Port == null)
                throw new InvalidOperationException($"{script} did not start");
        }

        /// <summary>Asks the stand-in about its state (its inspect function) and returns its one-line answer.</summary>
        public string Ask(string line)
        {
            process.StandardInput.WriteLine(line);
            return process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(3000))
                process.Kill();
        }
    }
}
