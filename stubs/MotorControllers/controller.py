# Shared by the lab motor controller stand-ins (mc232.py, pigcs.py, unimotcon.py): one axis of a controller,
# which keeps position, target, speed, acceleration, home and LED colour and moves towards its target at its
# speed as time passes (positions and speeds in the controller's own units: ticks, mm), and the serial loop
# that answers the driver's requests on a pty linked as /dev/ttyUSB<n>.
import os
import sys
import threading
import time

sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "PtyShim"))
import ptylink  # noqa: E402


class Axis:
    def __init__(self, speed, acceleration, position=0.0):
        self.lock = threading.Lock()
        self.speed = speed
        self.acceleration = acceleration
        self.start = position
        self.target = position
        self.t0 = time.monotonic()
        self.led = [0, 0, 0]

    def _position(self):
        distance = self.target - self.start
        travelled = self.speed * (time.monotonic() - self.t0)
        if travelled >= abs(distance):
            return self.target
        return self.start + (travelled if distance > 0 else -travelled)

    def position(self):
        with self.lock:
            return self._position()

    def moving(self):
        with self.lock:
            return self._position() != self.target

    def move_to(self, target):
        with self.lock:
            self.start = self._position()
            self.target = target
            self.t0 = time.monotonic()

    def move_by(self, distance):
        with self.lock:
            self.start = self._position()
            self.target = self.target + distance
            self.t0 = time.monotonic()

    def stop(self):
        with self.lock:
            self.start = self.target = self._position()
            self.t0 = time.monotonic()

    def define_home(self):
        """The current position becomes zero, the target moves with it."""
        with self.lock:
            here = self._position()
            self.start = 0.0
            self.target -= here
            self.t0 = time.monotonic()


def serve(inspect, reply_to, terminator, single=b""):
    """Answers each request: the bytes before the terminator, or one byte of `single`, which is a request by
    itself. reply_to(request) gives the reply's bytes, or None for a request that has no reply."""
    master, _, _ = ptylink.open_linked_pty(inspect)
    pending = b""
    while True:
        data = ptylink.read_bytes(master)
        if not data:
            time.sleep(0.05)
            continue
        pending += data
        while pending:
            if pending[:1] in single:
                request, pending = pending[:1], pending[1:]
            elif terminator in pending:
                request, pending = pending.split(terminator, 1)
            else:
                break
            reply = reply_to(request)
            if reply is not None:
                os.write(master, reply)
