/*
 * Stores configuration values in a flat string dictionary keyed by "group.name". Both parts of
 * each key may contain only ASCII letters and digits. Contains, Get and Set each check both parts
 * before building the key. Clone gives an independent copy through the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MivetixClientEnv
{
    internal class Config: IConfig
    {
        /// <summary>
        /// Keys are always built by MakeKey. Values may be any string, including null, because Set
        /// does not check them.
        /// </summary>
        private IDictionary<string, string> entries;

        public Config()
        {
            entries = new Dictionary<string, string>();
        }

        public Config(Config other)
        {
            // Copies the entries into a new dictionary, so later Set calls on either instance do
            // not affect the other.
            entries = new Dictionary<string, string>(other.entries);
        }

        public bool IsValidIdentifier(string identifier)
        {
            // Matches any character outside ASCII letters and digits, so "Package_Name" or "Größe"
            // fails. An empty string has nothing to match, so it passes.
            Regex regex = new Regex(@"[^a-zA-Z0-9]");
            return !regex.IsMatch(identifier);
        }

        /// <summary>
        /// Gets a list of configuration entries.
        /// Key (string) is group name and name separated by dot, i.e. Settings.PackageName
        /// </summary>
        /// <value>The entries.</value>
        public IEnumerable<KeyValuePair<string, string>> Entries { get { return entries; } }

        /// <summary>
        /// Check whether the config contains a setting
        /// </summary>
        public bool Contains(string groupName, string name)
        {
            if (!IsValidIdentifier(groupName))
            {
                throw new InvalidOperationException("Invalid group name: " + groupName);
            }
            if (!IsValidIdentifier(name))
            {
                throw new InvalidOperationException("Invalid name: " + name);
            }

            // Neither part may contain a dot, so each group and name pair maps to exactly one key.
            return entries.ContainsKey(MakeKey(groupName, name));
        }

        public string Get(string groupName, string name)
        {
            if (!IsValidIdentifier(groupName))
            {
                throw new InvalidOperationException("Invalid group name: " + groupName);
            }
            if (!IsValidIdentifier(name))
            {
                throw new InvalidOperationException("Invalid name: " + name);
            }
            // A missing setting throws instead of returning null, which is why
            // ConfigSchema.Validate calls Contains before Get.
            if (!entries.ContainsKey(MakeKey(groupName, name)))
            {
                throw new InvalidOperationException("Setting doesn't exist: " + groupName + "." + name);
            }

            return entries[MakeKey(groupName, name)];
        }

        /// <summary>
        /// Sets a configuration property
        /// </summary>
        public void Set(string groupName, string name, string value)
        {
            if (!IsValidIdentifier(groupName))
            {
                throw new InvalidOperationException("Invalid group name: " + groupName);
            }
            if (!IsValidIdentifier(name))
            {
                throw new InvalidOperationException("Invalid name: " + name);
            }

            // Indexer assignment adds a new key or silently overwrites an existing value.
            entries[MakeKey(groupName, name)] = value;
        }

        public IConfig Clone()
        {
            return new Config(this);
        }

        private string MakeKey(string groupName, string name)
        {
            return groupName + "." + name;
        }
    }
}
