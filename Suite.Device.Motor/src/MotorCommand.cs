/*
 * Builds the text commands for the motor controller and checks the shape of two kinds of reply.
 * Each builder returns either a board-select prefix, which is the Ctrl character followed by a
 * board number or "V", or a two-letter command with any argument appended without a separator.
 * Callers join the prefix and the command with a space, and Communicator adds the terminator.
 */
namespace Suite.Device.Motor
{
    using System;

    public static class MotorCommand
    {
        /// <summary>
        /// Prefix character (code point 1) that starts every board selection.
        /// </summary>
        private static string Ctrl = Char.ConvertFromUtf32(1);
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// SelectBoardAddress(2) gives Ctrl + "2"; callers pass the integer value of a MotorAxis.
        /// </summary>
        public static string SelectBoardAddress(int boardAddress)
        {
            return String.Format("{0}{1}", Ctrl, boardAddress);
        }

        public static string SelectAllBoards()
        {
            return String.Format("{0}{1}", Ctrl, "V");
        }

        public static string TellPosition()
        {
            return String.Format("{0}", "tp");
        }

        /// <summary>
        /// Accepts only 15-character replies whose first colon is at index 3, with 'P' at index 1
        /// and the axis number at index 0. A single character is compared with the whole number as
        /// text, so only axis values 0 to 9 can match. Exceptions are logged and give false.
        /// </summary>
        public static bool IsPositionResponse(string response, Suite.Device.Enums.MotorAxis axis)
        {
            try
            {
                if (!String.IsNullOrEmpty(response) && response.Length == 15)
                {
                    var colon = response.IndexOf(":", StringComparison.InvariantCultureIgnoreCase);
                    if (colon == 3)
                    {
                        if (response[colon - 2].ToString().Equals("P"))
                        {
                            if (response[colon - 3].ToString().Equals(((int)axis).ToString()))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Warn("Failed to parse response: " + response, exp);
                return false;
            }
            return false;
        }

        public static string TellStatus()
        {
            return String.Format("{0}", "ts");
        }

        public static string MoveStatus()
        {
            return String.Format("{0}", "ms");
        }

        public static string DisplayVersionNumber()
        {
            return String.Format("{0}", "ve");
        }

        /// <summary>
        /// The same check for status replies, which must be exactly 6 characters with 'M' at index
        /// 1. The colon at index 3 leaves two characters for the status byte that GetPosition
        /// reads.
        /// </summary>
        public static bool IsMoveStatusResponse(string response, Suite.Device.Enums.MotorAxis axis)
        {
            try
            {
                if (!String.IsNullOrEmpty(response) && response.Length == 6)
                {
                    var colon = response.IndexOf(":", StringComparison.InvariantCultureIgnoreCase);
                    if (colon == 3)
                    {
                        if (response[colon - 2].ToString().Equals("M"))
                        {
                            if (response[colon - 3].ToString().Equals(((int)axis).ToString()))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Warn("Failed to parse ms response: " + response, exp);
            }
            return false;
        }

        public static string TellBoardAddress()
        {
            return String.Format("{0}", "tb");
        }

        /// <summary>
        /// DefineBoardAddress(3) gives "db3".
        /// </summary>
        public static string DefineBoardAddress(int boardNumber)
        {
            return String.Format("{0}{1}", "db", boardNumber);
        }

        public static string Update()
        {
            return String.Format("{0}", "ud");
        }

        /// <summary>
        /// DefineVelocity(1000) gives "dv1000"; DefineAcceleration builds "da" values the same way.
        /// </summary>
        public static string DefineVelocity(long velocity)
        {
            return String.Format("{0}{1}", "dv", velocity);
        }

        public static string GetVelocity()
        {
            return String.Format("{0}", "gv");
        }

        public static string DefineAcceleration(long acceleration)
        {
            return String.Format("{0}{1}", "da", acceleration);
        }

        public static string GetAcceleration()
        {
            return String.Format("{0}", "ga");
        }

        public static string ResetController()
        {
            return String.Format("{0}", "rt");
        }

        public static string EchoOff()
        {
            return String.Format("{0}", "ef");
        }

        public static string EchoOn()
        {
            return String.Format("{0}", "en");
        }

        public static string MotorOn()
        {
            return String.Format("{0}", "mn");
        }

        public static string MotorOff()
        {
            return String.Format("{0}", "mf");
        }

        /// <summary>
        /// Always sends the argument 1, giving "ab1".
        /// </summary>
        public static string AbortMotion()
        {
            return String.Format("{0}{1}", "ab", 1);
        }

        /// <summary>
        /// The length is sent as given. MotorDevice has already scaled it to ticks, so a request of
        /// 150 arrives here as 300 and becomes "mr300".
        /// </summary>
        public static string MoveRelative(int length)
        {
            return String.Format("{0}{1}", "mr", length);
        }

        public static string MoveAbsolute(int length)
        {
            return String.Format("{0}{1}", "ma", length);
        }

        public static string DefineHome()
        {
            return String.Format("{0}", "dh");
        }

        public static string GoHome()
        {
            return String.Format("{0}", "gh");
        }
    }
}
