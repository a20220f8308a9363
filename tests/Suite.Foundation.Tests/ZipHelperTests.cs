/*
 * Checks ZipHelper.ZipFolder on throwaway folders under the temp directory. It must archive a
 * folder's files, subfolders included, into a path whose folder does not exist yet. It must also
 * leave an existing file at the target path unchanged. Each test deletes its whole root in
 * finally.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Suite.Foundation.Tests
{
    public class ZipHelperTests
    {
        [Fact]
        public void ZipFolderWritesEveryFileIntoANewFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var folder = Path.Combine(root, "logs");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.log"), "first");
            File.WriteAllText(Path.Combine(folder, "sub", "b.log"), "second");
            // The out folder is never created here, so ZipFolder must create it.
            var zip = Path.Combine(root, "out", "upload.zip");
            try
            {
                ZipHelper.ZipFolder(folder, zip);

                using (var archive = ZipFile.OpenRead(zip))
                {
                    // Entry names are compared with forward slashes and in sorted order, so the
                    // check holds whatever separator and entry order the archive uses.
                    Assert.Equal(new[] { "a.log", "sub/b.log" }, archive.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ZipFolderKeepsAnArchiveThatIsAlreadyAtThePath()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var folder = Path.Combine(root, "logs");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.log"), "first");
            var zip = Path.Combine(root, "upload.zip");
            // Not a real archive; the test only checks that this text survives the call.
            File.WriteAllText(zip, "earlier upload");
            try
            {
                ZipHelper.ZipFolder(folder, zip);

                Assert.Equal("earlier upload", File.ReadAllText(zip));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
