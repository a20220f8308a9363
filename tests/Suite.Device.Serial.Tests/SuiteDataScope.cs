using System;
using System.Collections.Generic;
using System.IO;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The program keeps its common database, licence file and device session at fixed paths in the
    /// common application data folder: a test starts without them and leaves the folder as it found it.
    /// </summary>
    public sealed class SuiteDataScope : IDisposable
    {
        private readonly string[] _files;
        private readonly List<string> _createdFolders = new List<string>();

        public SuiteDataScope(params string[] files)
        {
            _files = files;
            for (var folder = Path.GetDirectoryName(files[0]); !Directory.Exists(folder); folder = Path.GetDirectoryName(folder))
                _createdFolders.Add(folder);
            Directory.CreateDirectory(Path.GetDirectoryName(files[0]));
            foreach (var file in files)
            {
                // A backup that a run ended before restoring is the file's own: it comes back first.
                if (File.Exists(file + ".testbackup"))
                {
                    File.Delete(file);
                    File.Move(file + ".testbackup", file);
                }
                if (File.Exists(file))
                    File.Move(file, file + ".testbackup");
            }
        }

        public void Dispose()
        {
            foreach (var file in _files)
            {
                File.Delete(file);
                if (File.Exists(file + ".testbackup"))
                    File.Move(file + ".testbackup", file);
            }
            foreach (var folder in _createdFolders)
            {
                if (Directory.GetFileSystemEntries(folder).Length == 0)
                    Directory.Delete(folder);
            }
        }
    }
}
