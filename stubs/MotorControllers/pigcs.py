# Stand-in for the PI "MOTCON" controller of Suite.Device.MotorPI on a serial port: one axis (id 1)
# speaking PI GCS text, commands ending in "\n", the single byte 0x05 asking the motion status, one reply
# line per query. Positions in mm, velocity in mm/s.
# Usage: pigcs.py [stage]   (default UNI_X_AX_001353, as CST? reports it). Ask "position" or "moving".
import sys

from controller import Axis, serve

axis = Axis(speed=1.0, acceleration=1.0)
state = {"servo": 0, "error": 0, "deceleration": 1.0, "dio": {}}
# SEP parameters: 10 maximum velocity, 74/75 maximum acceleration/deceleration, 60 the stage name
parameters = {10: 20.0, 74: 458.224, 75: 458.224, 60: sys.argv[1] if len(sys.argv) > 1 else "UNI_X_AX_001353"}


def answer(line):
    """The reply line to one command, or None for the commands that have none."""
    words = line.split()
    if not words:
        return None
    name, args = words[0], words[1:]
    if name == "*IDN?":
        return "MOTCON stand-in, 0, %s, 1.0.0" % parameters[60].split("_")[-1]
    if name == "SAI?":
        return "1"
    if name == "CST?":
        return "1=" + parameters[60]
    if name == "VEL?":
        return "1=%.6f" % axis.speed
    if name == "ACC?":
        return "1=%.6f" % axis.acceleration
    if name == "POS?":
        return "1=%.6f" % axis.position()
    if name == "SEP?":
        return "1=%s" % parameters[int(args[1])]
    if name == "ERR?":
        error, state["error"] = state["error"], 0
        return str(error)
    if name == "VEL":
        axis.speed = float(args[1])
    elif name == "ACC":
        axis.acceleration = float(args[1])
    elif name == "DEC":
        state["deceleration"] = float(args[1])
    elif name == "SVO":
        state["servo"] = int(args[1])
    elif name in ("SMO", "RON", "RBT"):
        pass
    elif name == "MVR":
        axis.move_by(float(args[1]))
    elif name == "MOV":
        axis.move_to(float(args[1]))
    elif name == "HLT":
        axis.stop()
    elif name == "DFH":
        axis.define_home()
    elif name == "GOH":
        axis.move_to(0.0)
    elif name == "DIO":
        state["dio"][args[0]] = int(args[1])
    elif name == "SEP":
        parameters[int(args[2])] = args[3]  # SEP <password> 1 <parameter> <value>
    else:
        state["error"] = 2  # unknown command
    return None


def inspect(line):
    return "%.6f" % axis.position() if line == "position" else axis.moving()


def reply_to(request):
    if request == b"\x05":
        reply = str((8 if state["servo"] else 0) | (1 if axis.moving() else 0))
    else:
        try:
            reply = answer(request.decode("ascii", "replace"))
        except (ValueError, IndexError, KeyError):
            state["error"] = 1  # parameter syntax error
            reply = None
    return None if reply is None else (reply + "\n").encode("ascii")


serve(inspect, reply_to, b"\n", single=b"\x05")
