/*
 * Tests the LPI v3.0 and SystemInfo client connections against an in-process PririNixPeer, which
 * answers each method id with a scripted handler and records the order of the calls. The LPI
 * target's handlers share this instance's fields. Methods 1 and 2 set and clear locked_. Methods
 * 29 and 4 write a one-entry config schema and a one-tool list. Method 5 decodes a run into runs_
 * and answers with the run count only while the target is locked. Each test then compares the
 * recorded call order and decoded values with what the client parsed and sent. defaultRate_ is
 * read only when the tool list is served, so a test that changes it must do so before connecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MivetixNET;
using Xunit;
using static PririNix.Serialization;

namespace MivetixClientEnv.Tests
{
    /// <summary>
    /// The clients against a target on 127.0.0.1 (SystemInfo on 9089, LPI v3.0 on 9090); one
    /// class, so the tests take the ports in turn.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// Type codes written into the served schema and tool list; the client decodes Number and
        /// GetterAndSetter as ValueType.Number and ToolMethodType.GetterAndSetter, so these values
        /// and the client's enums must agree.
        /// </summary>
        private const int Number = 2, GetterAndSetter = 1, IntegerSetting = 3;

        /// <summary>The target's state: locked, its runs (config entries and script).</summary>
        private bool locked_;
        /// <summary>
        /// One entry per run received by method 5: the config entries as "key=value" texts, the
        /// script text, then the trailing flag.
        /// </summary>
        private readonly List<Tuple<List<string>, string, bool>> runs_ = new List<Tuple<List<string>, string, bool>>();
        /// <summary>
        /// Served as the rate argument's default text; the client parses it as a Number, so "1.5"
        /// reads back as 1.5, while non-numeric text makes Connect throw.
        /// </summary>
        private string defaultRate_ = "1.5";

        /// <summary>
        /// The handlers close over this instance's fields, so what the client sends lands in runs_
        /// and locked_, where the assertions can read it after Disconnect.
        /// </summary>
        private PririNixPeer CreateLpiTarget()
        {
            return new PririNixPeer(9090, "CF34F653CE4E3E1F7C13BD317D623492", new Dictionary<uint, Action<MemoryStream, MemoryStream>>
            {
                { 1, (args, result) => locked_ = true },
                { 2, (args, result) => locked_ = false },
                { 29, (args, result) =>
                    {
                        // One section, Run, holding one entry of type IntegerSetting, followed by
                        // five texts; "60" becomes the entry's default, as the run's entry
                        // "Run.MaxTime=60" in the first test shows.
                        Serialize_uint(1, result);
                        Serialize_string("Run", result);
                        Serialize_uint(1, result);
                        Serialize_uint(IntegerSetting, result);
                        foreach (var text in new[] { "MaxTime", "Maximum time", "", "60", "1:3600" })
                            Serialize_string(text, result);
                    } },
                { 4, (args, result) =>
                    {
                        // One tool, Pump, with one method, Rate, of type GetterAndSetter returning
                        // Number, and one Number argument, rate, whose default is defaultRate_;
                        // the closing 5 and "0.5" come back as ToolSet and DurationExpression.
                        Serialize_uint(1, result);
                        Serialize_string("Pump", result);
                        Serialize_uint(1, result);
                        Serialize_string("Rate", result);
                        Serialize_uint(GetterAndSetter, result);
                        Serialize_uint(Number, result);
                        Serialize_uint(1, result);
                        Serialize_uint(Number, result);
                        Serialize_string("rate", result);
                        Serialize_string(defaultRate_, result);
                        Serialize_string("ml/min", result);
                        Serialize_string("Pump rate", result);
                        Serialize_int(5, result);
                        Serialize_string("0.5", result);
                    } },
                { 5, (args, result) =>
                    {
                        // Decodes a run in the order the client writes it: a pair count, then each
                        // key and value, the script, and a flag. The reply is runs_.Count when the
                        // target is locked and -1 otherwise, so an unlocked run would not get id
                        // 1.
                        var entries = new List<string>();
                        for (var n = Deserialize_uint(args); n > 0; n--)
                            entries.Add(Deserialize_string(args) + "=" + Deserialize_string(args));
                        runs_.Add(Tuple.Create(entries, Deserialize_string(args), Deserialize_bool(args)));
                        Serialize_int(locked_ ? runs_.Count : -1, result);
                    } },
            });
        }

        [Fact]
        public void LpiConnectReadsSchemaAndToolsAndRunsAScript()
        {
            using (var target = CreateLpiTarget())
            {
                var connection = new LPI.V3_0.Connection("127.0.0.1");
                connection.Connect();
                // Single throws unless exactly one tool and one method were parsed, matching the
                // single entry of each that the target serves.
                var tool = connection.Tools.Single();
                var method = tool.Methods.Single();
                var builder = new Builder();
                // The default value is turned back into an expression, so 1.5 becomes "rate :=
                // 1.5" in the script line "1 CALL Pump.Rate(rate := 1.5)".
                builder.Main().Add(Builder.CreateToolCallStatement(tool.Name, method.Name, new List<IToolCallStatement.ArgumentBinding>
                {
                    new IToolCallStatement.ArgumentBinding { name = "rate", value = TypeSystem.ValueToExpressionString(method.Arguments[0].DefaultValue) }
                }));
                // The default configuration holds the schema's single entry at its default, 60,
                // which lies inside what the schema allows, so validation gives Valid.
                var config = connection.ConfigSchema.CreateDefaultConfiguration();
                var validity = connection.ConfigSchema.Validate(config);
                var runId = connection.Run(config, builder.Build());
                connection.Disconnect();

                // The order 1, 29, 4, 5, 2 shows that Connect locks the target before reading the
                // schema and tools, and Disconnect unlocks it; that is why the run is answered
                // with id 1 and locked_ ends false.
                Assert.Equal(new uint[] { 1, 29, 4, 5, 2 }, target.CallsMade());
                Assert.Equal(new object[] { "Pump", "Rate", ToolMethodType.GetterAndSetter, MivetixNET.ValueType.Number, 5, "0.5", 1.5 },
                    new object[] { tool.Name, method.Name, method.Type, method.ReturnType, method.ToolSet, method.DurationExpression, method.Arguments[0].DefaultValue.AsNumber });
                Assert.Equal(ConfigValidity.Valid, validity);
                Assert.Equal(1, runId);
                Assert.Equal(new[] { "Run.MaxTime=60" }, runs_[0].Item1);
                Assert.Equal("1 CALL Pump.Rate(rate := 1.5)" + Environment.NewLine, runs_[0].Item2);
                Assert.False(runs_[0].Item3);
                Assert.False(locked_);
            }
        }

        [Fact]
        public void LpiConnectFailsOnAToolDefaultOfTheWrongType()
        {
            // "fast" is not a number, so parsing the rate default fails inside Connect; the test
            // expects that failure as ConnectionException, with the connection left Disconnected.
            defaultRate_ = "fast";
            using (var target = CreateLpiTarget())
            {
                var connection = new LPI.V3_0.Connection("127.0.0.1");

                Assert.Throws<ConnectionException>(() => connection.Connect());
                Assert.Equal(LPI.State.Disconnected, connection.CurrentState);
            }
        }

        [Fact]
        public void SystemInfoReadsVersionsAndName()
        {
            // Methods 1 and 3 each write three ints, read back as the versions "3.0.0" and
            // "2.4.17"; method 2 writes the name, whose non-ASCII character checks that the string
            // encoding round-trips.
            using (var target = new PririNixPeer(9089, "2F54CCC11587369B09EF814CA9DB5DD0", new Dictionary<uint, Action<MemoryStream, MemoryStream>>
                {
                    { 1, (args, result) => Array.ForEach(new[] { 3, 0, 0 }, v => Serialize_int(v, result)) },
                    { 2, (args, result) => Serialize_string("Sequencer ünd Co", result) },
                    { 3, (args, result) => Array.ForEach(new[] { 2, 4, 17 }, v => Serialize_int(v, result)) },
                }))
            {
                var connection = new SystemInfo.Connection();
                connection.Connect("127.0.0.1");
                var info = connection.BasicSystemInfo;
                connection.Disconnect();

                Assert.Equal(new uint[] { 1, 2, 3 }, target.CallsMade());
                Assert.Equal(new[] { "3.0.0", "Sequencer ünd Co", "2.4.17" }, new[] { info.LPIVersion.ToString(), info.AppName, info.AppVersion.ToString() });
            }
        }
    }
}
