/*
 * Extends this process's PATH with library folders listed in a packages file. Each line either
 * names a platform with two tokens or gives a single token, and either form is turned into a
 * folder under the build-utils platforms tree and appended to a local copy of PATH. The updated
 * PATH is written back once, after the whole file has been read. Any failure while opening or
 * reading is logged rather than thrown, and PATH is then left unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace IxdeLio.Utils
{
    class PackageEnvironment
    {
        private static readonly string PLATFORM = "ix86_64-win64-win";
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public static void ReadPackagesFile(string buildUtilsRoot, string packagesFile)
        {
            // Format template where {0} and {1} become two folder levels, e.g. "x64" and "vc14"
            // give buildUtilsRoot\platforms\x64\vc14\lib.
            string libraryPath = buildUtilsRoot + @"\platforms\{0}\{1}\lib";

            // Captures a name before a colon, then two whitespace-separated tokens, e.g. "  foo: a
            // b" gives foo, a, b; any text after the third token is ignored.
            Regex fullMatchRegex = new Regex(@"\s*(\S+):\s*(\S+)\s+([\S]+)");
            // Captures the first run of non-whitespace, so blank lines fail and add nothing.
            Regex partialMatchRegex = new Regex(@"(\S+)");

            try
            {
                using (var reader = new StreamReader(packagesFile))
                {
                    string path = Environment.GetEnvironmentVariable("PATH");
                    Trace.Assert(path != null);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Look for platform name
                        var match = fullMatchRegex.Match(line);
                        if (match.Success)
                        {
                            // A full-match line naming another platform is skipped outright; it
                            // does not fall through to the single-token branch.
                            if (match.Groups[1].Value == PLATFORM)
                            {
                                string arch = match.Groups[2].Value;
                                string osName = match.Groups[3].Value;
                                string libPath = string.Format(libraryPath, arch, osName);
                                path += ";" + libPath;
                            }
                        }
                        else
                        {
                            // Look for package path
                            var match2 = partialMatchRegex.Match(line);
                            if (match2.Success)
                            {
                                string package = match2.Groups[1].Value;
                                // Here PLATFORM fills the first slot and the token the second,
                                // e.g. "pkgA" gives platforms\<PLATFORM>\pkgA\lib.
                                string libPath = string.Format(libraryPath, PLATFORM, package);
                                path += ";" + libPath;
                            }
                        }
                    }

                    // Sets the variable for this process only, so child processes started
                    // afterwards inherit it.
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Unable to open packages file", ex);
            }
        }
    }
}
