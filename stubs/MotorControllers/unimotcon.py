# Stand-in for the "UniMOTCON" motor controller of Suite.Device.QuavaRix on a serial port: each request
# is a JSON object followed by 0x03, each key a query or an action on a channel ([channel, value...]), and the
# reply is a JSON object with the same keys answered, followed by 0x03 and two more bytes ("\r\n").
# Positions in mm, speed in mm/s, LED colour as on/off per red, green, blue.
# Usage: unimotcon.py [axis ...]   (one channel per axis letter, default X Y Z). Ask "position <channel>",
# "moving <channel>" or "led <channel>".
import json
import sys

from controller import Axis, serve

SERIAL = "UMC0042"
channels = {}
for number, letter in enumerate(sys.argv[1:] or ["X", "Y", "Z"], 1):
    channels[number] = Axis(speed=1.0, acceleration=10.0)
    channels[number].letter = letter
    channels[number].led = [0, 1, 0]


def answer_key(key, value):
    """The value answered for one key of a request."""
    if key == "getdevicename":
        return "UniMOTCON-1"
    if key == "getserial":
        return SERIAL
    if key == "gethwversion":
        return [1, 0, 0]
    if key == "getfwversion":
        return [1, 2, 3]
    if key == "getchannelcount":
        return [len(channels)]
    ch = int(value[0])
    axis = channels[ch]
    if key == "getaxis":
        return [ch, axis.letter]
    if key == "get_RGB":
        return [ch] + axis.led
    if key == "get_speed":
        return [ch, axis.speed]
    if key == "get_acceleration":
        return [ch, axis.acceleration]
    if key == "get_position":
        return [ch, round(axis.position(), 6)]
    if key == "move_status":
        return [ch, 1 if axis.moving() else 0]
    if key == "tell_status":
        return [ch, 0, 0, 0, 0, 0, 0]  # [2] bits 6.. = 1 on an emergency stop, [6] the error code
    if key == "move_abs":
        axis.move_to(float(value[1]))
    elif key == "move_rel":
        axis.move_by(float(value[1]))
    elif key == "abort_motion":
        axis.stop()
    elif key == "set_speed":
        axis.speed = float(value[1])
    elif key == "set_acceleration":
        axis.acceleration = float(value[1])
    elif key == "setaxis":
        axis.letter = value[1]
    elif key == "set_home":
        axis.define_home()
    elif key == "set_RGB":
        axis.led = [int(v) for v in value[1:4]]
    return value


def inspect(line):
    what, _, ch = line.partition(" ")
    axis = channels[int(ch)]
    if what == "led":
        return " ".join(str(v) for v in axis.led)
    return "%.6f" % axis.position() if what == "position" else axis.moving()


def reply_to(request):
    try:
        asked = json.loads(request.decode("utf-8")) if request.strip() else {}
        reply = json.dumps({key: answer_key(key, value) for key, value in asked.items()})
    except (ValueError, KeyError, IndexError, TypeError, AttributeError):
        return None  # not a request of this protocol: the controller stays silent
    return (reply + "\x03\r\n").encode("utf-8")


serve(inspect, reply_to, b"\x03")
