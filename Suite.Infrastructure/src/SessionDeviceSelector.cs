using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Foundation;

namespace Suite.Infrastructure
{
    /// <summary>
    /// Callers pick devices by NAME and get the matching session device kinds.
    /// </summary>
    public static class SessionDeviceSelector
    {
        /// <summary>
        /// True if the device name is one this system knows how to talk to.
        /// Empty names count as recognized.
        /// </summary>
        public static bool IsRecognized(string deviceName)
        {
            // A blank name asks for no device, so it is not treated as unknown; SelectKinds would
            // return an empty set for it.
            if(string.IsNullOrWhiteSpace(deviceName))
                return true;
            return SelectKinds(new[] { deviceName }).Count > 0;
        }

        /// <summary>
        /// True if every name is recognized (or empty).
        /// </summary>
        public static bool AllRecognized(IEnumerable<string> deviceNames)
        {
            if(deviceNames == null)
                return true;
            // An empty sequence yields true.
            return deviceNames.All(IsRecognized);
        }

        /// <summary>
        /// Maps every recognized device name to its session-device kind. Several
        /// kinds may be returned at once, hence the set result. Unknown names
        /// contribute nothing; callers decide what an empty set means.
        /// </summary>
        public static ISet<SessionDeviceKind> SelectKinds(IEnumerable<string> deviceNames)
        {
            // Duplicate names, or names mapping to the same kind, collapse to one entry.
            var kinds = new HashSet<SessionDeviceKind>();
            if(deviceNames == null)
                return kinds;
            foreach(var device in deviceNames) {
                // Lowercasing makes every match below case-insensitive, so all literals here must
                // stay lowercase.
                string name = (device ?? string.Empty).ToLowerInvariant();
                if(name.Length == 0)
                    continue;
                // MicroOptode wins over Multimeter when a name holds both texts.
                if(name.Contains("microoptode"))
                    kinds.Add(SessionDeviceKind.MicroOptode);
                else if(name.Contains("multimeter"))
                    kinds.Add(SessionDeviceKind.Multimeter);
                // These checks are independent of the chain above, so one name can add several
                // kinds, e.g. "briteza-mdl" adds both BriteZa and MiniDataLogger.
                if(name.StartsWith("opto-f")) kinds.Add(SessionDeviceKind.OptoF4);
                if(name.Contains("briteza"))   kinds.Add(SessionDeviceKind.BriteZa);
                if(name.Contains("fmm"))      kinds.Add(SessionDeviceKind.FieldMultimeter);
                if(name.Contains("mdl"))      kinds.Add(SessionDeviceKind.MiniDataLogger);
            }
            return kinds;
        }
    }
}
