/*
 * Converts the protocol's enums and record types to and from a MemoryStream, and maps a numeric
 * ordinal onto a server event kind. Each enum is written as an explicit uint code chosen in a
 * switch, so the number sent does not depend on the enum's declared numeric values. Each record is
 * written field by field in a fixed order, using the primitive writers inherited from the base
 * serializer. Nested records and lists call the matching helpers for their element types. Every
 * reader consumes fields in exactly the order its writer emits them, so the two halves of each
 * pair must be changed together.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MivetixClientEnv.LPI.V3_0 { 
    using log4net;
    using PririNix;
    using MivetixClientEnv.LPI.V3_0.Types;


    #region Serialization 
    /// <summary>
    /// Holds static helpers only. The primitive calls Serialize_uint, Serialize_string,
    /// Serialize_int and Serialize_bool, and their Deserialize counterparts, are inherited from the
    /// base class this derives from, and every method here is built from them.
    /// </summary>
    class Serialization : PririNix.Serialization
    {
        // enum types
        public static void Serialize_SequencerState(SequencerState o, MemoryStream stream) {
            // Starts at code 0, so an enum value not listed in the switch is written as 0 and
            // reads back as whatever code 0 maps to, here Running.
            uint c = 0;
            // The codes are fixed here rather than taken by casting the enum, so renumbering the
            // enum declaration does not change the encoding. A new member needs a new case both
            // here and in the reader.
            switch (o) {
                case SequencerState.Running:       c = 0; break;
                case SequencerState.Paused:        c = 1; break;
                case SequencerState.Completed:     c = 2; break;
                case SequencerState.Interrupted:   c = 3; break;
                case SequencerState.Crashed:       c = 4; break;
                case SequencerState.TimedOut:      c = 5; break;
            }
            Serialize_uint(c, stream);
        }
        /// <summary>
        /// Inverse of the writer above: reads one uint and maps it back through the same table.
        /// </summary>
        public static SequencerState Deserialize_SequencerState(MemoryStream stream) {
            // Initialised to the enum's zero value, which is what is returned when the code is
            // outside 0 to 5, since no case matches and nothing is thrown.
            SequencerState c = 0;
            // Example: a received code of 3 yields Interrupted, and a code of 9 leaves c at its
            // zero value.
            switch (Deserialize_uint(stream)) {
                case 0: c = SequencerState.Running; break;
                case 1: c = SequencerState.Paused; break;
                case 2: c = SequencerState.Completed; break;
                case 3: c = SequencerState.Interrupted; break;
                case 4: c = SequencerState.Crashed; break;
                case 5: c = SequencerState.TimedOut; break;
            }
            return c;
        }
        /// <summary>
        /// Same scheme as the state mapping: OK is 0 through NotRunning at 3, and any unlisted
        /// value is written as 0.
        /// </summary>
        public static void Serialize_EvaluateResultType(EvaluateResultType o, MemoryStream stream) {
            uint c = 0;
            switch (o) {
                case EvaluateResultType.OK:            c = 0; break;
                case EvaluateResultType.Invalid:       c = 1; break;
                case EvaluateResultType.HasSideEffects:c = 2; break;
                case EvaluateResultType.NotRunning:    c = 3; break;
            }
            Serialize_uint(c, stream);
        }
        public static EvaluateResultType Deserialize_EvaluateResultType(MemoryStream stream) {
            // A code above 3 produces the enum's zero value rather than an error.
            EvaluateResultType c = 0;
            switch (Deserialize_uint(stream)) {
                case 0: c = EvaluateResultType.OK; break;
                case 1: c = EvaluateResultType.Invalid; break;
                case 2: c = EvaluateResultType.HasSideEffects; break;
                case 3: c = EvaluateResultType.NotRunning; break;
            }
            return c;
        }
        /// <summary>
        /// Uses codes 0 to 2 in the same order as the first three evaluate result codes, but the
        /// two mappings are independent, so changing one does not change the other.
        /// </summary>
        public static void Serialize_StoreExpressionResultType(StoreExpressionResultType o, MemoryStream stream) {
            uint c = 0;
            switch (o) {
                case StoreExpressionResultType.OK:              c = 0; break;
                case StoreExpressionResultType.Invalid:         c = 1; break;
                case StoreExpressionResultType.HasSideEffects:  c = 2; break;
            }
            Serialize_uint(c, stream);
        }
        public static StoreExpressionResultType Deserialize_StoreExpressionResultType(MemoryStream stream) {
            // Codes 3 and above fall through to the enum's zero value.
            StoreExpressionResultType c = 0;
            switch (Deserialize_uint(stream)) {
                case 0: c = StoreExpressionResultType.OK; break;
                case 1: c = StoreExpressionResultType.Invalid; break;
                case 2: c = StoreExpressionResultType.HasSideEffects; break;
            }
            return c;
        }
        /// <summary>
        /// Both Value and Argument write this code ahead of their string fields.
        /// </summary>
        public static void Serialize_ValueType(ValueType o, MemoryStream stream) {
            uint c = 0;
            switch (o) {
                case ValueType.Void:       c = 0; break;
                case ValueType.Boolean:    c = 1; break;
                case ValueType.Number:     c = 2; break;
                case ValueType.String:     c = 3; break;
            }
            Serialize_uint(c, stream);
        }
        public static ValueType Deserialize_ValueType(MemoryStream stream) {
            ValueType c = 0;
            switch (Deserialize_uint(stream)) {
                case 0: c = ValueType.Void; break;
                case 1: c = ValueType.Boolean; break;
                case 2: c = ValueType.Number; break;
                case 3: c = ValueType.String; break;
            }
            return c;
        }
        /// <summary>
        /// GetterAndSetter takes code 1 and Setter code 2, so a peer must use this numbering rather
        /// than any order implied by the names.
        /// </summary>
        public static void Serialize_MethodType(MethodType o, MemoryStream stream) {
            uint c = 0;
            switch (o) {
                case MethodType.Getter:         c = 0; break;
                case MethodType.GetterAndSetter:c = 1; break;
                case MethodType.Setter:         c = 2; break;
            }
            Serialize_uint(c, stream);
        }
        public static MethodType Deserialize_MethodType(MemoryStream stream) {
            MethodType c = 0;
            switch (Deserialize_uint(stream)) {
                case 0: c = MethodType.Getter; break;
                case 1: c = MethodType.GetterAndSetter; break;
                case 2: c = MethodType.Setter; break;
            }
            return c;
        }
        /// <summary>
        /// FileLeaf is code 2 and Integer code 3; any other value is written as 0.
        /// </summary>
        public static void Serialize_ConfigSettingType(ConfigSettingType o, MemoryStream stream) {
            uint c = 0;
            switch (o) {
                case ConfigSettingType.Enum:       c = 0; break;
                case ConfigSettingType.String:     c = 1; break;
                case ConfigSettingType.FileLeaf:   c = 2; break;
                case ConfigSettingType.Integer:    c = 3; break;
            }
            Serialize_uint(c, stream);
        }
        public static ConfigSettingType Deserialize_ConfigSettingType(MemoryStream stream) {
            ConfigSettingType c = 0;
            switch (Deserialize_uint(stream)) {
                case 0: c = ConfigSettingType.Enum; break;
                case 1: c = ConfigSettingType.String; break;
                case 2: c = ConfigSettingType.FileLeaf; break;
                case 3: c = ConfigSettingType.Integer; break;
            }
            return c;
        }
        /// <summary>
        /// Severity codes run from Fatal at 0 to Trace at 5.
        /// </summary>
        public static void Serialize_LogEventSeverity(LogEventSeverity o, MemoryStream stream) {
            uint c = 0;
            switch (o) {
                case LogEventSeverity.Fatal:    c = 0; break;
                case LogEventSeverity.Error:    c = 1; break;
                case LogEventSeverity.Warn:     c = 2; break;
                case LogEventSeverity.Info:     c = 3; break;
                case LogEventSeverity.Debug:    c = 4; break;
                case LogEventSeverity.Trace:    c = 5; break;
            }
            Serialize_uint(c, stream);
        }
        public static LogEventSeverity Deserialize_LogEventSeverity(MemoryStream stream) {
            // An unknown code becomes the enum's zero value rather than raising an error.
            LogEventSeverity c = 0;
            switch (Deserialize_uint(stream)) {
                case 0: c = LogEventSeverity.Fatal; break;
                case 1: c = LogEventSeverity.Error; break;
                case 2: c = LogEventSeverity.Warn; break;
                case 3: c = LogEventSeverity.Info; break;
                case 4: c = LogEventSeverity.Debug; break;
                case 5: c = LogEventSeverity.Trace; break;
            }
            return c;
        }

        // structures
        public static void Serialize_Value(Value o, MemoryStream stream) {
            // The type code is written before the string, and Deserialize_Value reads them in that
            // same order.
            Serialize_ValueType(o.type, stream);
            Serialize_string(o.value, stream);
        }
        public static Value Deserialize_Value(MemoryStream stream) {
            // C# evaluates object initializer members in textual order, so the field order here is
            // the read order and must match Serialize_Value.
            return new Value() {
                type = Deserialize_ValueType(stream),
                value = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// Nests a full Value after the result code: one uint code, then the Value's type code and
        /// string.
        /// </summary>
        public static void Serialize_EvaluateResult(EvaluateResult o, MemoryStream stream) {
            Serialize_EvaluateResultType(o.result, stream);
            Serialize_Value(o.value, stream);
        }
        /// <summary>
        /// Reads the result code, then a nested Value, matching the writer's order.
        /// </summary>
        public static EvaluateResult Deserialize_EvaluateResult(MemoryStream stream) {
            return new EvaluateResult() {
                result = Deserialize_EvaluateResultType(stream),
                value = Deserialize_Value(stream),
            };
        }
        /// <summary>
        /// The result code is followed by an int id. The id is written whatever the result is, so
        /// the reader always consumes it too.
        /// </summary>
        public static void Serialize_StoreExpressionResult(StoreExpressionResult o, MemoryStream stream) {
            Serialize_StoreExpressionResultType(o.result, stream);
            Serialize_int(o.id, stream);
        }
        public static StoreExpressionResult Deserialize_StoreExpressionResult(MemoryStream stream) {
            return new StoreExpressionResult() {
                result = Deserialize_StoreExpressionResultType(stream),
                id = Deserialize_int(stream),
            };
        }
        /// <summary>
        /// Four fields in a fixed order: the type code, then the name, default value and
        /// description strings.
        /// </summary>
        public static void Serialize_Argument(Argument o, MemoryStream stream) {
            Serialize_ValueType(o.type, stream);
            Serialize_string(o.name, stream);
            Serialize_string(o.defaultValue, stream);
            Serialize_string(o.description, stream);
        }
        public static Argument Deserialize_Argument(MemoryStream stream) {
            return new Argument() {
                type = Deserialize_ValueType(stream),
                name = Deserialize_string(stream),
                defaultValue = Deserialize_string(stream),
                description = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// Layout: name, method type code, return type code, a uint count of arguments, each
        /// Argument in list order, then description, the toolSet int and the duration expression.
        /// Example: a method with two arguments writes count 2, followed by two four-field Argument
        /// blocks, before the description.
        /// </summary>
        public static void Serialize_Method(Method o, MemoryStream stream) {
            Serialize_string(o.name, stream);
            Serialize_MethodType(o.methodType, stream);
            Serialize_ValueType(o.returnType, stream);
            // The list must be non-null, since Count is read unconditionally. An empty list writes
            // a count of 0 and no elements.
            Serialize_uint((uint)o.arguments.Count, stream);
            foreach (var t in o.arguments) {
				Serialize_Argument(t, stream);
            }
            Serialize_string(o.description, stream);
            Serialize_int(o.toolSet, stream);
            Serialize_string(o.durationExpression, stream);
        }
        public static Method Deserialize_Method(MemoryStream stream) {
            // Built with statements rather than an initializer because the argument list needs a
            // loop between the fields read before and after it.
            var c = new Method();
            c.name = Deserialize_string(stream);
            c.methodType = Deserialize_MethodType(stream);
            c.returnType = Deserialize_ValueType(stream);
            // The count read here decides how many Argument records are consumed. A count that
            // disagrees with the data misaligns every field read after it.
            var arguments_Size = Deserialize_uint(stream);
            // A fresh list is always created, so a count of 0 gives an empty list rather than
            // null.
            c.arguments = new List<Argument>();
			for (uint i = 0; i < arguments_Size; ++i) {
				c.arguments.Add(Deserialize_Argument(stream));
			}
            c.description = Deserialize_string(stream);
            c.toolSet = Deserialize_int(stream);
            c.durationExpression = Deserialize_string(stream);
            return c;
        }
        /// <summary>
        /// A tool is its name followed by a uint-prefixed list of Method records, each written with
        /// the full method layout.
        /// </summary>
        public static void Serialize_Tool(Tool o, MemoryStream stream) {
            Serialize_string(o.name, stream);
            Serialize_uint((uint)o.methods.Count, stream);
            foreach (var t in o.methods) {
				Serialize_Method(t, stream);
            }
        }
        /// <summary>
        /// Reads the name, then the method count, then that many methods via Deserialize_Method.
        /// </summary>
        public static Tool Deserialize_Tool(MemoryStream stream) {
            var c = new Tool();
            c.name = Deserialize_string(stream);
            var methods_Size = Deserialize_uint(stream);
            c.methods = new List<Method>();
			for (uint i = 0; i < methods_Size; ++i) {
				c.methods.Add(Deserialize_Method(stream));
			}
            return c;
        }
        /// <summary>
        /// Six fields: the type code first, then five strings in the order name, friendly name,
        /// description, default value, domain.
        /// </summary>
        public static void Serialize_ConfigSetting(ConfigSetting o, MemoryStream stream) {
            Serialize_ConfigSettingType(o.type, stream);
            Serialize_string(o.name, stream);
            Serialize_string(o.friendlyName, stream);
            Serialize_string(o.description, stream);
            Serialize_string(o.defaultValue, stream);
            Serialize_string(o.domain, stream);
        }
        public static ConfigSetting Deserialize_ConfigSetting(MemoryStream stream) {
            // Initializer order is the read order and matches the writer above.
            return new ConfigSetting() {
                type = Deserialize_ConfigSettingType(stream),
                name = Deserialize_string(stream),
                friendlyName = Deserialize_string(stream),
                description = Deserialize_string(stream),
                defaultValue = Deserialize_string(stream),
                domain = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// Uses the same count-prefixed list pattern: group name, then the count, then each
        /// setting.
        /// </summary>
        public static void Serialize_ConfigSettingGroup(ConfigSettingGroup o, MemoryStream stream) {
            Serialize_string(o.name, stream);
            Serialize_uint((uint)o.settings.Count, stream);
            foreach (var t in o.settings) {
				Serialize_ConfigSetting(t, stream);
            }
        }
        public static ConfigSettingGroup Deserialize_ConfigSettingGroup(MemoryStream stream) {
            var c = new ConfigSettingGroup();
            c.name = Deserialize_string(stream);
            var settings_Size = Deserialize_uint(stream);
            c.settings = new List<ConfigSetting>();
			for (uint i = 0; i < settings_Size; ++i) {
				c.settings.Add(Deserialize_ConfigSetting(stream));
			}
            return c;
        }
        /// <summary>
        /// The schema has no fields of its own, only a count of groups followed by each group,
        /// which in turn nests its settings.
        /// </summary>
        public static void Serialize_ConfigSchema(ConfigSchema o, MemoryStream stream) {
            Serialize_uint((uint)o.groups.Count, stream);
            foreach (var t in o.groups) {
				Serialize_ConfigSettingGroup(t, stream);
            }
        }
        /// <summary>
        /// Each group read here reads its own name, settings count and settings before the next
        /// group begins.
        /// </summary>
        public static ConfigSchema Deserialize_ConfigSchema(MemoryStream stream) {
            var c = new ConfigSchema();
            var groups_Size = Deserialize_uint(stream);
            c.groups = new List<ConfigSettingGroup>();
			for (uint i = 0; i < groups_Size; ++i) {
				c.groups.Add(Deserialize_ConfigSettingGroup(stream));
			}
            return c;
        }
        /// <summary>
        /// A key and value string pair, written key first.
        /// </summary>
        public static void Serialize_ConfigSettingValue(ConfigSettingValue o, MemoryStream stream) {
            Serialize_string(o.key, stream);
            Serialize_string(o.value, stream);
        }
        public static ConfigSettingValue Deserialize_ConfigSettingValue(MemoryStream stream) {
            return new ConfigSettingValue() {
                key = Deserialize_string(stream),
                value = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// A count of pairs followed by each pair. Deployment embeds this layout directly before
        /// its script.
        /// </summary>
        public static void Serialize_Config(Config o, MemoryStream stream) {
            Serialize_uint((uint)o.values.Count, stream);
            foreach (var t in o.values) {
				Serialize_ConfigSettingValue(t, stream);
            }
        }
        public static Config Deserialize_Config(MemoryStream stream) {
            var c = new Config();
            var values_Size = Deserialize_uint(stream);
            c.values = new List<ConfigSettingValue>();
			for (uint i = 0; i < values_Size; ++i) {
				c.values.Add(Deserialize_ConfigSettingValue(stream));
			}
            return c;
        }
        /// <summary>
        /// Timestamp is written as an int, followed by the severity code, the context and the
        /// message.
        /// </summary>
        public static void Serialize_LogEntry(LogEntry o, MemoryStream stream) {
            Serialize_int(o.timestamp, stream);
            Serialize_LogEventSeverity(o.severity, stream);
            Serialize_string(o.context, stream);
            Serialize_string(o.message, stream);
        }
        public static LogEntry Deserialize_LogEntry(MemoryStream stream) {
            return new LogEntry() {
                timestamp = Deserialize_int(stream),
                severity = Deserialize_LogEventSeverity(stream),
                context = Deserialize_string(stream),
                message = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// The two flags come after the entry list, so a reader must consume every entry before it
        /// reaches hasOverflow and hasMore.
        /// </summary>
        public static void Serialize_LogWindow(LogWindow o, MemoryStream stream) {
            Serialize_uint((uint)o.entries.Count, stream);
            foreach (var t in o.entries) {
				Serialize_LogEntry(t, stream);
            }
            Serialize_bool(o.hasOverflow, stream);
            Serialize_bool(o.hasMore, stream);
        }
        /// <summary>
        /// Reads the count, then that many entries, and only then the two flags, mirroring the
        /// writer.
        /// </summary>
        public static LogWindow Deserialize_LogWindow(MemoryStream stream) {
            var c = new LogWindow();
            var entries_Size = Deserialize_uint(stream);
            c.entries = new List<LogEntry>();
			for (uint i = 0; i < entries_Size; ++i) {
				c.entries.Add(Deserialize_LogEntry(stream));
			}
            c.hasOverflow = Deserialize_bool(stream);
            c.hasMore = Deserialize_bool(stream);
            return c;
        }
        /// <summary>
        /// Id and creation timestamp are ints, with the name string between them.
        /// </summary>
        public static void Serialize_SequenceRecord(SequenceRecord o, MemoryStream stream) {
            Serialize_int(o.id, stream);
            Serialize_string(o.name, stream);
            Serialize_int(o.creationTimestamp, stream);
        }
        public static SequenceRecord Deserialize_SequenceRecord(MemoryStream stream) {
            return new SequenceRecord() {
                id = Deserialize_int(stream),
                name = Deserialize_string(stream),
                creationTimestamp = Deserialize_int(stream),
            };
        }
        /// <summary>
        /// The whole Config, including its count-prefixed pairs, precedes the script string.
        /// </summary>
        public static void Serialize_Deployment(Deployment o, MemoryStream stream) {
            Serialize_Config(o.config, stream);
            Serialize_string(o.script, stream);
        }
        public static Deployment Deserialize_Deployment(MemoryStream stream) {
            return new Deployment() {
                config = Deserialize_Config(stream),
                script = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// The id is written even when success is false, keeping the record a fixed sequence of a
        /// bool and an int.
        /// </summary>
        public static void Serialize_DeployResult(DeployResult o, MemoryStream stream) {
            Serialize_bool(o.success, stream);
            Serialize_int(o.id, stream);
        }
        public static DeployResult Deserialize_DeployResult(MemoryStream stream) {
            return new DeployResult() {
                success = Deserialize_bool(stream),
                id = Deserialize_int(stream),
            };
        }
        /// <summary>
        /// Writes the success flag, then the two int ids in the order seqId, runId, then the
        /// fingerprint string.
        /// </summary>
        public static void Serialize_MonitorSession(MonitorSession o, MemoryStream stream) {
            Serialize_bool(o.success, stream);
            Serialize_int(o.seqId, stream);
            Serialize_int(o.runId, stream);
            Serialize_string(o.scriptFingerprint, stream);
        }
        public static MonitorSession Deserialize_MonitorSession(MemoryStream stream) {
            return new MonitorSession() {
                success = Deserialize_bool(stream),
                seqId = Deserialize_int(stream),
                runId = Deserialize_int(stream),
                scriptFingerprint = Deserialize_string(stream),
            };
        }
        /// <summary>
        /// Writes the success flag followed by the data string, which is sent regardless of the
        /// flag.
        /// </summary>
        public static void Serialize_DataResult(DataResult o, MemoryStream stream) {
            Serialize_bool(o.success, stream);
            Serialize_string(o.data, stream);
        }
        public static DataResult Deserialize_DataResult(MemoryStream stream) {
            return new DataResult() {
                success = Deserialize_bool(stream),
                data = Deserialize_string(stream),
            };
        }

        /// <summary>
        /// Maps a received ordinal to a ServerEvent kind: 0 is SequencerStateChanged, 1 is
        /// SequenceMonitoringUpdate and 2 is LogEntryAdded.
        /// </summary>
        public static ServerEvent Convert(uint ordinalValue) {
            // This default is also returned for any ordinal not in the switch, so an unknown
            // ordinal such as 5 is reported as SequencerStateChanged rather than rejected.
            ServerEvent result = ServerEvent.SequencerStateChanged;
            switch(ordinalValue) {
                case 0: result = ServerEvent.SequencerStateChanged; break;
                case 1: result = ServerEvent.SequenceMonitoringUpdate; break;
                case 2: result = ServerEvent.LogEntryAdded; break;
            }
            return result;
        }
    }
    #endregion
}
