using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using SequenceTool;
using SequenceTool.Models;
using Xunit;

namespace BELVAVIOProgrammingToolEngine.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void NewSaveLoad()
        {
            Exception error = null;
            var t = new Thread(() =>
            {
                try
                {
                    var model = DependencyResolver.Get<IMainModel>();
                    model.NewProject();
                    var path = Path.Combine(Path.GetTempPath(), "smoke23.xstp");
                    model.Save(path);
                    Console.WriteLine(File.ReadAllText(path));
                    model.CloseProject();
                    model.Load(path);
                    Console.WriteLine(string.Join(",", model.Project.Sequences));
                }
                catch (Exception e) { error = e; }
            });
            t.Start(); t.Join();
            Assert.Null(error);
        }
    }
}
