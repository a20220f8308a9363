/*
 * Reads a packages list file line by line, turns each usable line into a library directory under
 * the build-utils root, and appends those directories to the process PATH. The PATH value is read
 * once, extended in memory and written back only after the whole file has been read, so a failure
 * partway through leaves PATH unchanged.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using log4net;

namespace IxdeLio.Utils
{
    class PackageEnvironment
    {
        # region Find Debug Libs

        static readonly string PLATFORM = "ix86_64-win64-win";
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void ReadPackagesFile(string buildUtilsRoot, string packagesFile)
        {
            // Composite format string: the two matching branches fill {0} and {1} differently. A
            // plain line "foo" under root R gives R\platforms\ix86_64-win64-win\foo\lib.
            var packageLibRoot =
                buildUtilsRoot + @"\platforms\{0}\{1}\lib";

            // Matches lines like "ix86_64-win64-win: foo 1.2", capturing platform, package and
            // version.
            var exactRegEx =
                new Regex(@"\s*(\S+):\s*(\S+)\s+([\S]+)");

            // Fallback that takes the first non-blank token of a line, so blank lines add nothing.
            var normalRegEx =
                new Regex(@"(\S+)");

            try
            {
                using (var sr = new StreamReader(packagesFile))
                {
                    var path = Environment.GetEnvironmentVariable("PATH");

                    // Even if PATH were null, the later concatenation would still run, because C#
                    // treats null as empty when concatenating strings.
                    Trace.Assert(path != null);

                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        Match match = exactRegEx.Match(line);

                        if (match.Success)
                        {
                            // A platform-qualified line for another platform is skipped outright,
                            // not retried with the plain pattern.
                            if (match.Groups[1].Value == PLATFORM)
                            {
                                var package = match.Groups[2].Value;
                                var version = match.Groups[3].Value;
                                var pathAddition = string.Format(packageLibRoot, package, version);
                                path += ";" + pathAddition;
                            }
                        }
                        else
                        {
                            match = normalRegEx.Match(line);

                            if (match.Success)
                            {
                                string package = match.Groups[1].Value;
                                var pathAddition = string.Format(packageLibRoot, PLATFORM, package);
                                path += ";" + pathAddition;
                            }
                        }
                    }

                    // This changes only this process's environment, which child processes started
                    // afterwards inherit.
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }
            catch (Exception exception)
            {
                // A missing file or any read error is logged and swallowed, so startup continues
                // without the extra paths.
                log.Error("Unable to open packages file", exception);
            }
        }

        # endregion
    }
}
