using System;
using System.Collections.Generic;

namespace Suite.Infrastructure
{
    /// <summary>
    /// Case-insensitive match between a controller's type namespace and a marker text.
    /// Order matters: "QuavaRix", "MotorPI" and "FieldMotor" are checked before the
    /// generic "Motor", which maps to "MC232".
    /// </summary>
    public static class MotorSessionSelector
    {
        /// <summary>
        /// Null or unmatched namespaces give an empty marker, which SelectKinds skips.
        /// </summary>
        public static string MarkerForNamespace(string typeNamespace)
        {
            string n = typeNamespace ?? string.Empty;
            if(n.IndexOf("QuavaRix", StringComparison.OrdinalIgnoreCase) >= 0)
                return "QuavaRix";
            if(n.IndexOf("MotorPI", StringComparison.OrdinalIgnoreCase) >= 0)
                return "PI";
            if(n.IndexOf("FieldMotor", StringComparison.OrdinalIgnoreCase) >= 0)
                return "FieldMotor";
            // Every earlier marker text also contains "motor" only for MotorPI and FieldMotor;
            // moving this check up would turn those into MC232.
            if(n.IndexOf("Motor", StringComparison.OrdinalIgnoreCase) >= 0)
                return "MC232";
            return string.Empty;
        }

        /// <summary>
        /// Maps each marker to its motor controller kind. Several markers may be
        /// given, so the result is a set rather than a single kind.
        /// </summary>
        public static ISet<MotorControllerKind> SelectKinds(IEnumerable<string> markers)
        {
            var kinds = new HashSet<MotorControllerKind>();
            if(markers == null)
                return kinds;
            foreach(string raw in markers) {
                // Markers are trimmed and compared ignoring case, so " pi " maps to PI; any text
                // other than the four markers adds nothing.
                string marker = (raw ?? string.Empty).Trim();
                if(marker.Length == 0)
                    continue;
                // Each marker is exactly one kind, so this chain is exclusive, unlike the
                // substring tests on namespaces.
                if(marker.Equals("QuavaRix", StringComparison.OrdinalIgnoreCase))
                    kinds.Add(MotorControllerKind.QuavaRix);
                else if(marker.Equals("PI", StringComparison.OrdinalIgnoreCase))
                    kinds.Add(MotorControllerKind.PI);
                else if(marker.Equals("MC232", StringComparison.OrdinalIgnoreCase))
                    kinds.Add(MotorControllerKind.MC232);
                else if(marker.Equals("FieldMotor", StringComparison.OrdinalIgnoreCase))
                    kinds.Add(MotorControllerKind.FieldMotor);
            }
            return kinds;
        }
    }
}
