namespace Suite.Device.QuavaRix
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using Suite.Device.Enums;
    using log4net;

    /// <summary>
    /// Static builders for the older command set. Numbered commands always address axis id 1 and
    /// end with '\n'. The short two-letter commands carry no terminator at all.
    /// </summary>
    public static class MotorCommand_old
    {
        private static char StringTerminator = '\n';
        private static int id = 1;
        /// <summary>
        /// The prefix is control character 0x01, followed by the board address or "V" for all
        /// boards.
        /// </summary>
        private static string Ctrl = Char.ConvertFromUtf32(1);
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string SelectBoardAddress(int boardAddress)
        {
            return String.Format("{0}{1}", Ctrl, boardAddress);
        }

        public static string SelectAllBoards()
        {
            return String.Format("{0}{1}", Ctrl, "V");
        }

        /// <summary>
        /// Tells current position of the motor with the specified id.
        /// </summary>
        /// <returns></returns>
        public static string TellPosition()
        {
            return String.Format("POS? {0}{1}", id, StringTerminator);
        }

        public static string Blink(bool on)
        {
            string str = on ? "1" : "0";
            return String.Format("DIO 4 {0}{1}", str, StringTerminator);
        }

        /// <summary>
        /// Accepts only a 15-character reply whose first ':' sits at index 3, with 'P' at index 1
        /// and the axis number at index 0. This works only for axis values 0 to 9, since the axis
        /// number must fit one character.
        /// </summary>
        public static bool IsPositionResponse(string response, MotorAxis axis)
        {
            try
            {
                // Null or empty input and any other length return false.
                if ((!string.IsNullOrEmpty(response)) && (response.Length == 15))
                {
                    int index = response.IndexOf(":", StringComparison.InvariantCultureIgnoreCase);

                    if (index == 3)
                    {
                        if (response[index - 2].ToString().Equals("P"))
                        {
                            if (response[index - 3].ToString().Equals(((int)axis).ToString()))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Failed to parse response: " + response, e);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Tells current status of the motor with the specified id.
        /// </summary>
        /// <returns></returns>
        public static string TellStatus()
        {
            return String.Format("{0}", "ts");
        }

        /// <summary>
        /// Specify which status to receive from the motor.
        /// Move status： 1:Constant move in +direction 2:Move in move in -direaction 3:Stop 4:Stopping 5:Zeroing.
        /// </summary>
        /// <returns></returns>
        public static byte MoveStatus()
        {
            return 5;
        }

        /// <summary>
        /// Same layout as the position check, but for a 6-character reply with 'M' at index 1.
        /// </summary>
        public static bool IsMoveStatusResponse(string response, MotorAxis axis)
        {
            try
            {
                if ((!String.IsNullOrEmpty(response)) && (response.Length == 6))
                {
                    int index = response.IndexOf(":", StringComparison.InvariantCultureIgnoreCase);

                    if (index == 3)
                    {
                        if (response[index - 2].ToString().Equals("M"))
                        {
                            if (response[index - 3].ToString().Equals(((int)axis).ToString()))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Failed to parse ms response: " + response, e);
            }

            return false;
        }

        /// <summary>
        /// Tell board address.
        /// </summary>
        /// <returns></returns>
        public static string TellBoardAddress()
        {
            return String.Format("{0}", "tb");
        }

        /// <summary>
        /// Define board address.
        /// </summary>
        /// <returns></returns>
        public static string DefineBoardAddress(int boardNumber)
        {
            return String.Format("{0}{1}", "db", boardNumber);
        }

        /// <summary>
        /// Save settings to memory.
        /// </summary>
        /// <returns></returns>
        public static string Update()
        {
            return String.Format("{0}", "ud");
        }

        public static string DefineMotorAxisInMemory(int id, MotorAxis ax, string serial)
        {
            // For example, id 2, axis X and serial "123" give "SEP 100 2 60 UNI_X_AX_123\n".
            return String.Format("{0} {1} {2} 60 {3}{4}", "SEP", 100, id, "UNI_" + "" + ax.ToString() + "_AX_" + serial, StringTerminator);
        }

        public static string RebootCommand()
        {
            return String.Format("{0}{1}", "RBT", StringTerminator);
        }

        /// <summary>
        /// Define the velocity.
        /// </summary>
        /// <returns></returns>
        public static string DefineVelocity(double velocity)
        {
            // The doubles are formatted with the invariant culture, so "1.5" is sent whatever the
            // current culture's decimal separator is.
            return String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}{3}", "VEL", id, velocity, StringTerminator);     
        }

        /// <summary>
        /// Get the velocity.
        /// </summary>
        /// <returns></returns>
        public static string GetVelocity()
        {
            return String.Format("VEL? {0}{1}", id, StringTerminator);
        }

        /// <summary>
        /// Define the acceleration.
        /// </summary>
        /// <returns></returns>
        public static string DefineAcceleration(double acceleration)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}{3}", "ACC", id, acceleration, StringTerminator);           
        }


        /// <summary>
        /// Define the deceleration.
        /// </summary>
        /// <returns></returns>
        public static string DefineDeceleration(double acceleration)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}{3}", "DEC", id, acceleration, StringTerminator);
        }

        /// <summary>
        /// Get the acceleration.
        /// </summary>
        /// <returns></returns>
        public static string GetAcceleration()
        {
            return String.Format("ACC? {0}{1}", id, StringTerminator);
        }

        /// <summary>
        /// Gets the max acceleration velocity. 
        /// </summary>
        /// <returns></returns>
        public static string GetMaximumAcceleration()
        {
            byte MAX_ACCEL = 74;
            return String.Format("SEP? {0} {1}{2}", id, MAX_ACCEL, StringTerminator);
        }

        public static string GetMaximumDeceleration()
        {
            byte MAX_DECEL = 75; // max deceleration
            return String.Format("SEP? {0} {1}{2}", id, MAX_DECEL, StringTerminator);
        }

        /// <summary>
        /// Gets the max velocity.
        /// </summary>
        /// <returns></returns>
        public static string GetMaximumVelocity()
        {
            byte MAX_SPEED = 10;
            return String.Format("SEP? {0} {1}{2}", id, MAX_SPEED, StringTerminator);
        }

        /// <summary>
        /// Gets the device identification.
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceIdentification()
        {
            return String.Format("*IDN?{0}", StringTerminator);
        }

        /// <summary>
        /// Sets the axis identifiers.
        /// </summary>
        /// <returns></returns>
        public static string SetAxisIdentifiers(string newIdentifier)
        {
            // A space comes before the terminator, so the command ends with " \n".
            return String.Format("SAI {0} {1} {2}", id, newIdentifier, StringTerminator);
        }

        /// <summary>
        /// Gets the axis identifiers.
        /// </summary>
        /// <returns></returns>
        public static string GetAxisIdentifiers()
        {
            return String.Format("SAI? ALL{0}", StringTerminator);
        }

        /// <summary>
        /// Gets the controler error message.
        /// </summary>
        /// <returns></returns>
        public static string GetError()
        {
            return String.Format("ERR?{0}", StringTerminator);
        }

        /// <summary>
        /// Gets the controler version.
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            return String.Format("VER?{0}", StringTerminator);
        }

        /// <summary>
        /// Gets a string that contains all configured stages details.
        /// </summary>
        /// <returns></returns>
        public static string GetStageAssignements()
        {
            return String.Format("CST?{0}", StringTerminator);
        }

        /// <summary>
        /// Sets the servo on/off mode.
        /// </summary>
        /// <param name="on">if set to <c>true</c> [on].</param>
        /// <returns></returns>
        public static string SetServoMode(bool on)
        {
            string str = on ? "1" : "0";
            return String.Format("SVO {0} {1}{2}", id, str, StringTerminator);
        }

        /// <summary>
        /// Sets the closed loop control mode.
        /// </summary>
        /// <returns></returns>
        public static string SetClosedLoopControlMode()
        {
            return String.Format("SMO {0} 0{1}", id, StringTerminator);
        }

        /// <summary>
        /// Sets the reference mode.
        /// </summary>
        /// <returns></returns>
        public static string SetReferenceMode()
        {
            return String.Format("RON {0} 0{1}", id, StringTerminator);
        }

        /// <summary>
        /// Resets the controler.
        /// </summary>
        /// <returns></returns>
        public static string ResetController()
        {
            return String.Format("{0}", "rt");
        }

        /// <summary>
        /// Disables the serial response echo.
        /// </summary>
        /// <returns></returns>
        public static string EchoOff()
        {
            return String.Format("{0}", "ef");
        }

        /// <summary>
        /// Enables the serial response echo.
        /// </summary>
        /// <returns></returns>
        public static string EchoOn()
        {
            return String.Format("{0}", "en");
        }

        /// <summary>
        /// Turns the manual knob on.
        /// </summary>
        /// <returns></returns>
        public static string MotorOn()
        {
            return String.Format("{0}", "mn");
        }

        /// <summary>
        /// Turns the manual knob off.
        /// </summary>
        /// <returns></returns>
        public static string MotorOff()
        {
            return String.Format("{0}", "mf");
        }

        /// <summary>
        /// Aborts any ongoing motion by the motor.
        /// </summary>
        /// <returns></returns>
        public static string AbortMotion()
        {
            return String.Format("HLT {0}{1}", id, StringTerminator);
        }

        /// <summary>
        /// Move the motor.
        /// </summary>
        /// <param name="length">The length in microns.</param>
        /// <returns></returns>
        public static string MoveRelative(double length)
        {
            // A space comes before the terminator here too, unlike MoveAbsolute.
            return String.Format(CultureInfo.InvariantCulture, "MVR {0} {1} {2}", id, length, StringTerminator);
        }

        /// <summary>
        /// Move the motor.
        /// </summary>
        /// <param name="length">The length in microns.</param>
        /// <returns></returns>
        public static string MoveAbsolute(double length)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}{3}", "MOV", id, length, StringTerminator);
        }

        /// <summary>
        /// Defines the home position.
        /// </summary>
        /// <returns></returns>
        public static string DefineHome()
        {
            return String.Format("{0} {1}{2}", "DFH", id, StringTerminator);
        }

        /// <summary>
        /// Go to home position.
        /// </summary>
        /// <returns></returns>
        public static string GoHome()
        {
            return String.Format("{0} {1}{2}", "GOH", id, StringTerminator);
        }
    }
}
