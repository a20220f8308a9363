using System;
using System.Reflection;
using log4net;
using Suite.Device.Enums;
using static System.FormattableString;

namespace Suite.Device.MotorPI
{
    // http://www.pi-usa.us/downloads/manuals/c-813_user.pdf
    public static class MotorCommand
    {
        /// <summary>
        /// Every command built with this terminator ends in "\n". The two-letter commands have no
        /// terminator at all.
        /// </summary>
        static char StringTerminator = '\n';
        /// <summary>
        /// Every axis-addressed command targets axis 1. This field also supplies the id in the
        /// built strings.
        /// </summary>
        static int id = 1;

        /// <summary>
        /// Selects the controller (board) whose board address is <board_address>.
        /// Parameters are forwarded to the last updated, selected controller,
        /// unless explicitly redefined in the parameter list.
        /// </summary>
        /// <param name="boardAddress"></param>
        /// <returns></returns>
        public static string SelectBoardAddress(int boardAddress)
        {
            return $"{Ctrl}{boardAddress}";
        }

        /// <summary>
        /// Select all controllers in command line mode.
        /// </summary>
        /// <returns></returns>
        public static string SelectAllBoards()
        {
            return $"{Ctrl}{"V"}";
        }

        /// <summary>
        /// Ask for current axis position.
        /// </summary>
        /// <returns></returns>
        public static string TellPosition()
        {
            return $"POS? {id}{StringTerminator}";
        }
        //77P:-0856232\n
        public static string Blink(bool on)
        {
            string par = on ? "1" : "0";
            return $"DIO 4 {par}{StringTerminator}";
        }
        /// <summary>
        /// Accepts only a 15-character reply with ':' at index 3, 'P' at index 1 and the axis
        /// number at index 0. Only MotorAxis values 0 to 9 can match, because the check looks at
        /// one character.
        /// </summary>
        public static bool IsPositionResponse(string response, MotorAxis axis)
        {
            try
            {
                if (!String.IsNullOrEmpty(response))
                {
                    // The sample line in the comment above is 12 characters long. The length check
                    // requires 15, so it would reject that sample as shown.
                    if (response.Length == 15)
                    {
                        //77P:-0856232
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
            }
            catch (Exception e)
            {
                Log.Warn("Failed to parse response: " + response, e);
                return false;
            }

            return false;
        }
        /// <summary>
        /// Asks for controller’s state.
        /// </summary>
        /// <returns></returns>
        public static string TellStatus()
        {
            return $"{"ts"}";
        }
        /// <summary>
        /// Inquires whether the axis is moving or not. Contrary to “#5”, response is sent back
        /// even if there is no command in execution.
        /// The axis will be selected before sending.
        /// </summary>
        /// <returns></returns>
        public static byte MoveStatus()
        {
            // The bare byte 5. ExecuteCommand sends this byte whenever the command string has
            // length 0 or 1.
            return 5;
        }
        /// <summary>
        /// Should be:
        ///Byte                        7               6           5           4           3           2        1     0
        ///Bit                        Bit7            Bit6        Bit5        Bit4        Bit3        Bit2     Bit1  Bit0
        ///Meaning     Not used = 0    Not used = 0    Not used=0  Not used=0  Servo on=1  Not used =0  Not used  In motion(motion flag)=1
        ///
        /// Moving stop status: 72M: 128  المعنى:
        /// Moving start status: 73M: 129  المعنى:
        /// </summary>
        /// <param name="response"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        public static bool IsMoveStatusResponse(string response, MotorAxis axis)
        {
            try
            {
                if (!String.IsNullOrEmpty(response))
                {
                    // Accepts only a 6-character reply with ':' at index 3, 'M' at index 1 and the
                    // axis number at index 0. The samples above are longer, so they would fail
                    // this length check.
                    if (response.Length == 6)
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
            }
            catch (Exception e)
            {
                Log.Warn("Failed to parse ms response: " + response, e);
            }
            return false;

        }
        /// <summary>
        /// Asks for current board address.
        /// This gives the board address of axes connected to the controller, for example, 01, 01,
        ///02, 02 if two controllers are connected.
        /// </summary>
        /// <returns></returns>
        public static string TellBoardAddress()
        {
            return $"{"tb"}";
        }

        /// <summary>
        /// Defines the board with board address <board_address>.
        /// This command does not select the controller. Therefore, to communicate with the axis
        /// connected to that controller, you need to select it by “SC <board_address>” or by the
        /// board button on a PC.
        /// </summary>
        /// <param name="boardNumber"></param>
        /// <returns></returns>
        public static string DefineBoardAddress(int boardNumber)
        {
            return $"{"db"}{boardNumber}";
        }

        /// <summary>
        /// Update C-813 with current set of parameters
        ///Controller will read parameters related to axis on board.
        /// Please refer to the datasheet on how to optain axes id's.
        /// </summary>
        /// <returns></returns>
        public static string Update()
        {
            return $"{"ud"}";
        }
        /// <summary>
        /// example CMD : SEP 100 1 60 UNI_X_AX_001353
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ax"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        public static string DefineMotorAxisInMemory(int id, MotorAxis ax ,string serial) {
            // The parameter id hides the static id here. For example, (1, X, "001353") gives "SEP
            // 100 1 60 UNI_X_AX_001353\n".
            return $"{"SEP"} {100} {id} {60} {"UNI_"}{ax.ToString()}{"_AX_"}{serial}{StringTerminator}";
        }
        // CMD appears to work but it is not really documented in the handbook, regarding its format...
        public static string RebootCommand()
        {
            return $"{"RBT"}{StringTerminator}";
        }

        public static string DefineVelocity(double velocity)
        {
            // The double is formatted with the invariant culture, so 1.5 is sent as "1.5" under
            // every locale.
            return Invariant($"{"VEL"} {id} {velocity}{StringTerminator}");
        }
        public static string GetVelocity()
        {
            return $"VEL? {id}{StringTerminator}";
        }

        public static string DefineAcceleration(double acceleration)
        {
            return Invariant($"{"ACC"} {id} {acceleration}{StringTerminator}");
        }
        public static string DefineDeceleration(double acceleration)
        {
            return Invariant($"{"DEC"} {id} {acceleration}{StringTerminator}");
        }

        public static string GetAcceleration()
        {
            return $"ACC? {id}{StringTerminator}";
        }


        //SEP? 1 74 Returns maximum acceleration for 1, e.g. 1=458.224~ and 94 for 2
        public static string GetMaximumAcceleration()
        {
            // This parameter number is passed to SEP? to read the maximum acceleration.
            byte par = 74;

            return $"SEP? {id} {par}{StringTerminator}";
        }

        //SEP? 1 75 Returns maximum deceleration for 1, e.g. 1=458.224~ and 75 for 2
        public static string GetMaximumDeceleration()
        {
            byte par = 75;

            return $"SEP? {id} {par}{StringTerminator}";
        }

        //SEP? 1 10  Returns maximum velocity for 1, e.g. 1=20.004~ and 17.662~ for 2
        public static string GetMaximumVelocity()
        {
            byte par = 10;

            return $"SEP? {id} {par}{StringTerminator}";
        }
        /// <summary>
        /// Asks for “device identification”.
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceIdentification()
        {
            return $"*IDN?{StringTerminator}";
        }

        /// <summary>
        /// Defines identifier for axis given by <axis> of GCS device.
        /// The identifier is stored in non-volatile memory.
        /// </summary>
        /// <returns></returns>
        public static string SetAxisIdentifiers(string newIdentifier)
        {
            // Note the space before the terminator. For example, "AX" gives "SAI 1 AX \n".
            return $"SAI {id} {newIdentifier} {StringTerminator}";
        }

        /// <summary>
        /// Lists current axis identifier(s).
        /// </summary>
        /// <returns></returns>
        public static string GetAxisIdentifiers()
        {
            return $"SAI? ALL{StringTerminator}";
        }

        /// <summary>
        /// Reports next command error in ASCII format.
        /// </summary>
        /// <returns></returns>
        public static string GetError()
        {
            return $"ERR?{StringTerminator}";
        }

        /// <summary>
        /// Asks for controller's version.
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            return $"VER?{StringTerminator}";
        }
        
        /// <summary>
        /// Asks for stage axis assignment.
        /// </summary>
        /// <returns></returns>
        public static string GetStageAssignements()
        {
            return $"CST?{StringTerminator}";
        }
        /// <summary>
        /// Switches on/off the servo of the axis for the closed-loop operation (1) or
        /// open-loop operation (0).
        /// At the beginning of the operation in open-loop, ONL [0] must be used to avoid controller error.
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public static string SetServoMode(bool on)
        {
            string par = on ? "1" : "0";
            return $"SVO {id} {par}{StringTerminator}";
        }
        
        ///// <summary>
        ///// Switches for closed-loop mode.
        ///// </summary>
        ///// <returns></returns>
        public static string SetClosedLoopControlMode()
        {
            return $"SMO {id} 0{StringTerminator}";
        }

        ///// <summary>
        ///// Switches to reference mode.
        ///// </summary>
        ///// <returns></returns>
        public static string SetReferenceMode()
        {
            return $"RON {id} 0{StringTerminator}";
        }
        
        /// <summary>
        /// Resets controller (soft reboot).
        /// </summary>
        /// <returns></returns>
        public static string ResetController()
        {
            return $"{"rt"}";
        }

        /// <summary>
        /// Limit verbose mode.
        /// </summary>
        /// <returns></returns>
        public static string EchoOff()
        {
            return $"{"ef"}";
        }

        /// <summary>
        /// Enables high verbose.
        /// </summary>
        /// <returns></returns>
        public static string EchoOn()
        {
            return $"{"en"}";
        }

        /// <summary>
        /// Enable brake.
        /// </summary>
        /// <returns></returns>
        public static string MotorOn()
        {
            return $"{"mn"}";
        }

        /// <summary>
        /// Disable brake.
        /// </summary>
        /// <returns></returns>
        public static string MotorOff()
        {
            return $"{"mf"}";
        }

        
        #region Q: Movement

        /// <summary>
        /// Abort any current movements.
        /// </summary>
        /// <returns></returns>
        public static string AbortMotion()
        {
            return $"HLT {id}{StringTerminator}";
        }

        /// <summary>
        /// Moves the axis by the indicated relative <distance> from the current target
        /// position.
        /// </summary>
        /// <param name="length">In mm.</param>
        /// <returns></returns>
        public static string MoveRelative(double length)
        {
            // Formatted with the invariant culture, and the command ends with a space before the
            // terminator. For example, 0.5 gives "MVR 1 0.5 \n".
            return Invariant($"MVR {id} {length} {StringTerminator}");
        }

        /// <summary>
        /// Moves the axis to the absolute position given as <position>.
        /// </summary>
        /// <param name="length">In mm.</param>
        /// <returns></returns>
        public static string MoveAbsolute(double length)
        {
            return Invariant($"{"MOV"} {id} {length}{StringTerminator}");
        }

        /// <summary>
        /// Defines the new zero-point of an axis.
        /// </summary>
        /// <returns></returns>
        public static string DefineHome()
        {
            return $"{"DFH"} {id}{StringTerminator}";
        }

        /// <summary>
        /// Initiates homing of an axis.
        /// </summary>
        /// <returns></returns>
        public static string GoHome()
        {
            return $"{"GOH"} {id}{StringTerminator}";
        }

     
        #endregion

        private static readonly ILog Log = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A one-character string holding U+0001, used only by the board-selection commands.
        /// </summary>
        private static string Ctrl = $"{char.ConvertFromUtf32(0x01)}";
    }
}
