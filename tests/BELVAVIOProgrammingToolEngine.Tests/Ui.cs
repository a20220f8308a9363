using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;
using SequenceTool;
using SequenceTool.Models;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    /// <summary>The engine's tests share the one main model of the process, so they run one at a time.</summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    /// <summary>
    /// The UI thread of the tests: a dispatcher thread that makes the application and GlobalsHost, as
    /// the program does, so that the models handle the target's callbacks on it as in the program and
    /// the statements find the application's resources; the tests call the models on it.
    /// </summary>
    public static class Ui
    {
        private static readonly Dispatcher dispatcher = Start();

        private static Dispatcher Start()
        {
            Dispatcher result = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                result = Dispatcher.CurrentDispatcher;
                new AppBase();
                var host = GlobalsHost.Instance;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true };
            thread.Start();
            ready.Wait();
            return result;
        }

        /// <summary>Runs the action on the UI thread and waits for it (Mono's Dispatcher.Invoke from another thread never returns).</summary>
        public static T Run<T>(Func<T> action)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    result = action();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                done.Set();
            }));
            done.Wait();
            if (error != null)
                error.Throw();
            return result;
        }

        public static void Run(Action action)
        {
            Run(() =>
            {
                action();
                return 0;
            });
        }

        /// <summary>Waits until the condition, read on the UI thread, holds.</summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("Waited in vain for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>The main model as App resolves it, with no project open and not connected.</summary>
        public static IMainModel FreshModel()
        {
            return Run(() =>
            {
                var model = DependencyResolver.Get<IMainModel>();
                model.CloseProject();
                return model;
            });
        }
    }

    /// <summary>The target stand-in of stubs/SequenceTarget on 127.0.0.23; disposing it ends it.</summary>
    public sealed class TargetStandIn : IDisposable
    {
        public const string Address = "127.0.0.23";

        private readonly Process process;

        public TargetStandIn()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            var info = new ProcessStartInfo("python3", $"-u \"{Path.Combine(root, "stubs", "SequenceTarget", "target.py")}\" {Address}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            process = Process.Start(info);
            if (process.StandardOutput.ReadLine() != "ready")
                throw new InvalidOperationException("The target stand-in did not start");
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(3000))
                process.Kill();
        }
    }
}
