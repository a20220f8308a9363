/*
 * Holds a database version number alongside a suite version string.
 */
using System;

namespace Suite.ServiceAgent
{
    public class Version
    {
        public long Id { get; set; }
        public long DatabaseVersion { get; set; }
        public string SuiteVersion { get; set; }
    }
}
