# Stand-in for a MiniDataLogger ("BELVAVIO-Mini") on a pseudo-terminal, for the Suite.Device.MiniDataLogger driver
# (Suite.Device.MiniDataLogger). It speaks the logger's serial protocol: '^' is echoed (abort),
# a command is one ASCII line, a reply is zero or more lines ended by "#" (done) or "!" (refused).
# It keeps channels (sensor type, enable, polarisation voltage, STOX), a clock with a pending set
# time, the sample state, supply and storage state, samples made at the sample rate, and stored
# deployments whose raw data is in the BEEF format (header, sensor codes, timestamped float records;
# a second DAQ block for the MUX), served as base64 chunks with a CRC-16/CCITT-FALSE.
# Standard library only. Usage: python3 logger.py   (the port it links is the first line printed)
import base64, calendar, datetime, math, os, struct, sys, threading, time

sys.dont_write_bytecode = True  # no __pycache__ in the source tree
sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "PtyShim"))
import ptylink

STAMP = "%Y%m%d%H%M%S"
PERIODS = {"VERYHIGH": 0.05, "HIGH": 0.2, "MIDDEL": 1.0, "LOW": 10.0, "VERYLOW": 60.0}
BEEF_CODES = {"Temperature": 3, "LuxLight": 1, "ReflectedLight": 2, "Current": 5, "PARLight": 7}


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021 if crc & 0x8000 else crc << 1) & 0xFFFF
    return crc


def beef_block(codes, start, interval, rows):
    """One DAQ block: signature, version 1.0.0, channel count, sensor codes, then the records."""
    data = bytearray([0x0B, 0x0E, 0x0E, 0x0F, 1, 0, 0, len(codes)])
    for code in codes:
        data += struct.pack("<H", code)
    for r, values in enumerate(rows):
        seconds = start + r * interval
        data += struct.pack("<Q", (int(seconds) << 32) | int(round((seconds % 1) * 1e9)))
        data += struct.pack("<%df" % len(values), *values)
    return bytes(data)


class Logger:
    def __init__(self):
        self.lock = threading.Lock()
        self.start = time.time()
        self.serial = 4711
        self.state = "IDLE"
        self.sample_state = "MIDDEL"
        self.channels = [dict(type=t, enable=1, pol=p, stox=[0, 0, 0]) for t, p in
                         (("OXYGEN", -800), ("H2S", 100), ("TEMP", 0))]
        self.clock_offset = 0.0  # device time minus host time, in seconds
        self.pending = None      # (time set, host time of the SETTIME) until the next second pulse
        self.supply = ("BAT", "OK", 87)
        self.storage_total = 64
        self.synced = 0.0        # samples up to this uptime are no longer served
        self.corrupt = 0         # the next n deployment chunks carry a wrong CRC
        self.chunks = 0
        one = datetime.datetime(2024, 3, 1, 9, 30, 0)
        mux = datetime.datetime(2023, 9, 22, 21, 58, 0)
        daq0 = beef_block([BEEF_CODES["Temperature"], BEEF_CODES["LuxLight"]], calendar.timegm(one.timetuple()), 1.0,
                          [[20.0 + 0.5 * r, 100.0 * r] for r in range(5)])
        mux0 = beef_block([BEEF_CODES["Temperature"], BEEF_CODES["ReflectedLight"], BEEF_CODES["PARLight"]],
                          calendar.timegm(mux.timetuple()), 0.5, [[18.0 + 0.25 * r, 3.0 * r, 0.001 * r] for r in range(1999)])
        mux1 = beef_block([BEEF_CODES["Current"], BEEF_CODES["PARLight"]], calendar.timegm(mux.timetuple()), 2.0,
                          [[1500.0 + r, 2500.0 - r] for r in range(300)])
        self.deployments = {1: (one, [daq0]), 2: (mux, [mux0, mux1])}

    # --- device clock and samples ---
    def now(self):
        if self.pending and time.time() >= math.floor(self.pending[1]) + 1:
            pulse = math.floor(self.pending[1]) + 1
            self.clock_offset = self.pending[0] - pulse
            self.pending = None
        return datetime.datetime.fromtimestamp(time.time() + self.clock_offset)

    def tick(self, uptime):
        return int(uptime * 65536) & 0xFFFFFFFF

    def value(self, ch, uptime):
        c = self.channels[ch]
        return 0.0 if not c["enable"] else round(100.0 * (ch + 1) + 10.0 * math.sin(uptime / 10.0 + ch), 3)

    def new_samples(self):
        period = PERIODS[self.sample_state]
        uptime = time.time() - self.start
        first = math.floor(self.synced / period) + 1
        last = math.floor(uptime / period)
        fields = []
        for k in range(max(first, last - 49), last + 1):
            t = k * period
            values = [self.value(ch, t) for ch in range(len(self.channels))]
            fields += ["%g" % v for v in values] + [str(self.tick(t))]
        if last >= first:
            self.synced = last * period
        return fields

    # --- commands ---
    def execute(self, line):
        words = line.split()
        if not words:
            return []
        cmd, args = words[0], words[1:]
        handler = getattr(self, "cmd_" + cmd, None)
        return handler(*args) if handler else None

    def channel(self, daq, ch):
        return self.channels[int(ch)] if daq == "0" and 0 <= int(ch) < len(self.channels) else None

    def cmd_GETPRODUCTTYPE(self):
        return ["MINIDATALOGGER"]

    def cmd_GETSTATE(self):
        return [self.state]

    def cmd_GETCHANNELCOUNT(self, daq):
        return [str(len(self.channels))] if daq == "0" else None

    def cmd_GETSENSORTYPE(self, daq, ch):
        c = self.channel(daq, ch)
        return [c["type"]] if c else None

    def cmd_GETSENSORENABLE(self, daq, ch):
        c = self.channel(daq, ch)
        return [str(c["enable"])] if c else None

    def cmd_SETSENSORENABLE(self, daq, ch, enable):
        c = self.channel(daq, ch)
        if not c or enable not in ("0", "1"):
            return None
        c["enable"] = int(enable)
        return []

    def cmd_GETPOLVOLTAGE(self, daq, ch):
        c = self.channel(daq, ch)
        return [str(c["pol"])] if c else None

    def cmd_SETPOLVOLTAGE(self, daq, ch, volts):
        c = self.channel(daq, ch)
        if not c:
            return None
        c["pol"] = int(volts)
        return []

    def cmd_GETSTOX(self, daq, ch):
        c = self.channel(daq, ch)
        return [" ".join(str(v) for v in c["stox"])] if c else None

    def cmd_SETSTOX(self, daq, ch, enable, on, off):
        c = self.channel(daq, ch)
        if not c:
            return None
        c["stox"] = [int(enable), int(on), int(off)]
        return []

    def cmd_GETVERSION(self):
        return ["1.4.2"]

    def cmd_GETHWVERSION(self):
        return ["2.1"]

    def cmd_GETSERIALNO(self):
        return [str(self.serial)]

    def cmd_GETSAMPLESTATE(self):
        return [self.sample_state]

    def cmd_SETSAMPLESTATE(self, state):
        if state not in PERIODS:
            return None
        self.sample_state = state
        return []

    def cmd_GETSAMPLETIME(self):
        self.synced = time.time() - self.start
        return [str(self.tick(self.synced))]

    def cmd_GETLASTSAMPLE(self):
        fields = self.new_samples()
        return [":".join(fields)] if fields else []

    def cmd_GETSUPPLYINFO(self):
        return ["%s:%s:%d" % self.supply]

    def cmd_GETSTORAGEINFO(self):
        used = sum(len(b) for _, blocks in self.deployments.values() for b in blocks)
        return ["%d:%d" % (self.storage_total - math.ceil(used / 1048576.0), self.storage_total)]

    def cmd_GETTIME(self):
        current = self.now()
        pending = datetime.datetime.fromtimestamp(self.pending[0]) if self.pending else current
        return [current.strftime(STAMP) + ":" + pending.strftime(STAMP)]

    def cmd_SETTIME(self, stamp):
        self.now()
        self.pending = (time.mktime(time.strptime(stamp, STAMP)), time.time())
        return []

    def cmd_GETDEPLOYMENTS(self):
        return [",".join(str(i) for i in sorted(self.deployments))]

    def cmd_READDEPLOYMENTMETADATA(self, id):
        d = self.deployments.get(int(id))
        return ["Id:%s,Created:%s,Daqs:%d" % (id, d[0].strftime(STAMP), len(d[1]))] if d else None

    def cmd_GETDEPLOYMENTDATASIZE(self, id, daq):
        d = self.deployments.get(int(id))
        if not d:
            return None
        return [str(len(d[1][int(daq)]) if int(daq) < len(d[1]) else 0)]

    def cmd_READDEPLOYMENTINTERVALDATA(self, id, daq, start, stop):
        d = self.deployments.get(int(id))
        if not d or int(daq) >= len(d[1]):
            return None
        self.chunks += 1
        text = base64.b64encode(d[1][int(daq)][int(start):int(stop)])
        crc = crc16(text)
        if self.corrupt:
            self.corrupt -= 1
            crc ^= 0x5A5A
        return [text.decode("ascii") + "|0x%X|" % crc]

    def cmd_DELETEDEPLOYMENT(self, id):
        return [] if self.deployments.pop(int(id), None) else None

    # --- what a test may ask ---
    def inspect(self, line):
        words = line.split()
        with self.lock:
            if words[0] == "channel":
                c = self.channels[int(words[1])]
                return "%s %d %d %s" % (c["type"], c["enable"], c["pol"], " ".join(str(v) for v in c["stox"]))
            if words[0] == "clock":
                return self.now().strftime(STAMP)
            if words[0] == "samplestate":
                return self.sample_state
            if words[0] == "deployments":
                return ",".join(str(i) for i in sorted(self.deployments))
            if words[0] == "corrupt":
                self.corrupt = int(words[1])
                return "ok"
            if words[0] == "chunks":
                return str(self.chunks)
            return "?"

    def serve(self, master):
        line = b""
        while True:
            data = ptylink.read_bytes(master)
            if not data:
                time.sleep(0.05)
                continue
            for b in data:
                if b == 0x5E:  # '^' aborts whatever came before and is echoed
                    line = b""
                    os.write(master, b"^")
                elif b == 0x0A:
                    with self.lock:
                        try:
                            reply = self.execute(line.decode("ascii"))
                        except (TypeError, ValueError, IndexError):
                            reply = None
                    out = "".join(r + "\n" for r in reply) + "#\n" if reply is not None else "!\n"
                    os.write(master, out.encode("ascii"))
                    line = b""
                else:
                    line += bytes([b])


if __name__ == "__main__":
    logger = Logger()
    master, slave, link = ptylink.open_linked_pty(logger.inspect)
    logger.serve(master)
