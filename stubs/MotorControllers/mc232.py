# Stand-in for the "MC 232" / DIVA MICOS lab motor controller of Suite.Device.Motor on a serial
# port: ASCII commands "\x01<board> <cmd>\r", one board per axis (Z=0, X=1, Y=2), replies ending in
# "\r\n\x03". Positions are in ticks (2 per µm); velocity in ticks per second.
# Usage: mc232.py [board ...]   (default: 0 1 2). Ask "position <board>" or "moving <board>".
import sys

from controller import Axis, serve

FIRMWARE = "4.05"
boards = {b: Axis(speed=1000.0, acceleration=1000.0) for b in (sys.argv[1:] or ["0", "1", "2"])}


def answer(board, cmd):
    """The reply to one command of one board, or None for the commands that have none."""
    axis = boards.get(board)
    if axis is None:
        return None
    name, arg = cmd[:2], cmd[2:]
    if name == "ms":
        return "%sMS:%02X" % (board, 0x00 if axis.moving() else 0x04)
    if name == "tp":
        return "%sPS:%+011d" % (board, round(axis.position()))
    if name == "gv":
        return "%sGV:+%010d" % (board, axis.speed)
    if name == "ga":
        return "%sGA:+%010d" % (board, axis.acceleration)
    if name == "ve":
        return "%sVE:Controller DIVA MICOS rev %s" % (board, FIRMWARE)
    if name == "tb":
        return "%sTB:%s" % (board, board)
    if name == "dv":
        axis.speed = float(arg)
    elif name == "da":
        axis.acceleration = float(arg)
    elif name == "mr":
        axis.move_by(int(arg))
    elif name == "ma":
        axis.move_to(int(arg))
    elif name == "dh":
        axis.define_home()
    elif name == "gh":
        axis.move_to(0)
    elif name == "ab":
        axis.stop()
    return None


def inspect(line):
    what, _, board = line.partition(" ")
    axis = boards[board]
    return round(axis.position()) if what == "position" else axis.moving()


def reply_to(request):
    # A command starts at its \x01: bytes another driver's probe left before it are not part of it.
    board, _, cmd = request.decode("ascii", "replace").rpartition("\x01")[2].partition(" ")
    reply = answer(board, cmd.strip())
    return None if reply is None else (reply + "\r\n\x03").encode("ascii")


serve(inspect, reply_to, b"\r")
