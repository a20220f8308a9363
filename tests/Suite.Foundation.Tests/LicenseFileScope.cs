using System;
using System.IO;
using Suite.Foundation;

namespace Suite.Foundation.Tests
{
    /// <summary>
    /// The licence file lives at a fixed path under the common application data folder: each test starts without it
    /// and leaves the folder as it found it.
    /// </summary>
    public class LicenseFileScope : IDisposable
    {
        private readonly string _folder = Path.GetDirectoryName(LicenseFileHandler.LicenseFilePath);
        private readonly string _backup = LicenseFileHandler.LicenseFilePath + ".testbackup";
        private readonly string _createdFolder;

        public LicenseFileScope()
        {
            var parent = Path.GetDirectoryName(_folder);
            _createdFolder = !Directory.Exists(parent) ? parent : !Directory.Exists(_folder) ? _folder : null;
            if (File.Exists(LicenseFileHandler.LicenseFilePath))
                File.Move(LicenseFileHandler.LicenseFilePath, _backup);
        }

        public void Dispose()
        {
            File.Delete(LicenseFileHandler.LicenseFilePath);
            if (File.Exists(_backup))
                File.Move(_backup, LicenseFileHandler.LicenseFilePath);
            if (_createdFolder != null)
                Directory.Delete(_createdFolder, true);
        }
    }
}
