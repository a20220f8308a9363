using System;
using System.Reflection;
using log4net;
using Suite.Device.Enums;
using Suite.Device.QuavaRix.Driver;

namespace Suite.Device.QuavaRix
{
    /// <summary>
    /// Static methods for the Unidrive To Connex communication protocol command requests. Command request strings are here built from the
    /// basic command building features provided in the CommandBuilder class.
    /// </summary>
    public static class MotorCommand
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region request command preambles

        private static char StringTerminator = '\n'; 
        private static int id = 1;
        private static string Ctrl = char.ConvertFromUtf32(1);     //Ctrl = chr(1)

        #endregion

        #region request commands

        public static string TellPosition()
        {
            // Every command built here targets controller axis `id`, always 1; the channel-based
            // builders below pass a channel instead.
            return $"POS? {id}{StringTerminator}";
        }

        /// <summary>
        /// True only for a reply exactly 15 characters long whose ':' sits at index 1, with 'P' at
        /// index 2 and the axis number as a digit at index 0. An empty reply, the echo glued to the
        /// output, or a value of another width all give false.
        /// </summary>
        public static bool IsPositionResponse(string response, MotorAxis axis)
        {
            // Example is "1:POS=-0.150000"

            try
            {
                if (!string.IsNullOrEmpty(response))
                {                                                                                                              
                    //There is a current issue when sending this command where we get both the echo and the output of command combined together.  Examining
                    //the effect on the code where all commands are sent/received.
                    if (response.Length == 15) //only response from motorstage is expected sinc 1.0.16
                    {

                        int foundIndex = response.IndexOf(":", System.StringComparison.InvariantCultureIgnoreCase);
                        if (foundIndex == 1)
                        {

                            if (response[foundIndex + 1].ToString().Equals("P"))
                            {
                                // Only the single character at index 0 is compared, so an axis
                                // whose integer value has two digits never matches.
                                if (response[foundIndex - 1].ToString().Equals(((int)axis).ToString()))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Short or odd replies already fail the checks above, so this catch only logs and
                // reports no match.
                Log.Warn("Failed to parse response: " + response, ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// This command requests for information of the moving status of an axis requested in the response of this command.
        /// </summary>
        public static string TellStatus()
        {
            // Unlike the newline-terminated queries, this and the other two-letter commands carry
            // no terminator; the caller must supply any framing.
            return string.Format("{0}", "ts");
        }

        /// <summary>
        /// True only for a reply exactly 7 characters long with ':' at index 1, 'M' at index 2 and
        /// the axis digit at index 0, such as "1:MS=00" shown above. The ESTOP reply fails the
        /// length check.
        /// </summary>
        public static bool IsMoveStatusResponse(string response, MotorAxis axis)
        {
            // Example is "1:MS=00"
            // Example is "1:ESTOP=1"

            try
            {
                if (!string.IsNullOrEmpty(response))
                {
                    //There is a current issue when sending this command where we get both the echo and the output of command combined together.  Examining
                    //the effect on the code where all commands are sent/received.
                    if (response.Length == 7) //only response from motorstage is expected sinc 1.0.16
                    {

                        int foundIndex = response.IndexOf(":", System.StringComparison.InvariantCultureIgnoreCase);
                        if (foundIndex == 1)
                        {

                            if (response[foundIndex + 1].ToString().Equals("M"))
                            {
                                if (response[foundIndex - 1].ToString().Equals(((int)axis).ToString()))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to parse ms response: " + response, ex);
            }

            return false;
        }

        public static string TellBoardAddress()
        {
            return $"{"tb"}";
        }

        public static string DefineBoardAddress(int boardNumber)
        {
            return $"{"db"}{boardNumber}";
        }

        public static string GetVelocity()
        {
            return $"VEL? {id}{StringTerminator}";
        }

        public static string DefineDeceleration(double acceleration)
        {
            return FormattableString.Invariant($"{"DEC"} {id} {acceleration}{StringTerminator}");
        }

        public static string GetAcceleration()
        {
            return $"ACC? {id}{StringTerminator}";
        }

        public static string GetMaximumAcceleration()
        {
            byte ACCEL = 74;
            // These parameter numbers are sent to the controller's SEP? query as they stand; the
            // controller defines what each one means.
            return $"SEP? {id} {ACCEL}{StringTerminator}";
        }

        public static string GetMaximumDeceleration()
        {
            const byte DECEL = 75;
            return $"SEP? {id} {DECEL}{StringTerminator}";
        }
        
        public static string GetMaximumVelocity()
        {
            byte VEL_MAX = 10;
            return $"SEP? {id} {VEL_MAX}{StringTerminator}";
        }

        /// <summary>
        /// Identify the device: Response is "Thorlabs HDR50 Rotation Stage Built 2012-12-19 v1.2.7 S/N 83840096"
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceIdentification()
        {
            return $"*IDN?{StringTerminator}";
        }

        public static string SetAxisIdentifiers(string newIdentifier)
        {
            return $"SAI {id} {newIdentifier} {StringTerminator}";
        }

        public static string GetAxisIdentifiers()
        {
            return $"SAI? ALL{StringTerminator}";
        }

        public static string GetError()
        {
            return $"ERR?{StringTerminator}";
        }

        public static string GetVersion()
        {
            return $"VER?{StringTerminator}";
        }

        public static string GetStageAssignements()
        {
            return $"CST?{StringTerminator}";
        }

        public static string ResetController()
        {
            return $"{"rt"}";
        }

        public static string EchoOff()
        {
            return $"{"ef"}";
        }

        /// <summary>
        /// Returns a number rather than a command string; callers that format it send only the
        /// digits as the request.
        /// </summary>
        public static byte MoveStatus()
        {
            const byte MOTOR_MOVE_STATUS = 5;

             return MOTOR_MOVE_STATUS; 
        }

        public static string EchoOn()
        {
            return $"{"en"}";
        }

        /// <summary>
        /// Writes digital output 4, "1" for on and "0" for off. The channel is not part of this
        /// command.
        /// </summary>
        public static string Blink(bool on)
        {
            var state = on ? "1" : "0";
            return $"DIO 4 {state}{StringTerminator}";

        }

        public static string DefineAcceleration(double acceleration, int channel)
        {
            return commandBuilder.DefineAccelerationCommand(acceleration, channel);
        }

        public static string DefineVelocity(double velocity, int channel)
        {
            return commandBuilder.DefineVelocityCommand(velocity, channel);
        }

        public static string ChannelLedColor(int channel)
        {
            return commandBuilder.GetChannelLedColorCommand(channel);
        }

        public static string SetChannelLedColor(int channel, int R, int G, int B)
        {
            return commandBuilder.GetSetChannelLedColorCommand(channel, R, G, B);
        }

        public static string AbortMotion(int channel)
        {
            return commandBuilder.GetAbortCommand(channel);
        }


        public static string MoveRelative(double length, int channel)
        {
            return commandBuilder.GetMoveRelCommand(length, channel);
        }

        public static string MoveAbsolute(double length, int channel)
        {
            return commandBuilder.GetMoveAbsCommand(length, channel);
        }

        public static string DefineMotorAxisInMemory(MotorAxis ax, int channel)
        {
            return commandBuilder.SetAxisCommand(ax.ToString(), channel);
        }

        public static string DefineHome(int channel)
        {
            return commandBuilder.GetSetHomeCommand(channel);
        }

        public static string GoHome()
        {
            string goHomeCommand = $"{"GOH"} {id}{StringTerminator}";
            return goHomeCommand;
        }

        #endregion
        #region reponse pattern strings

        /// <summary>
        /// Shared by every builder above; a static field initialiser runs before the first use of
        /// any static member, so it is set before those calls.
        /// </summary>
        private static CommandBuilder commandBuilder = new CommandBuilder();
    }
    #endregion 
}
