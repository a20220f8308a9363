#!/usr/bin/env python3
# Stand-in for a field device (field multimeter with a field optode, field motors, EC logging) and its
# TelvaLio services, as the TelvaLio.Services clients of Suite.Device.FieldMultimeter and Suite.Device.FieldMotor talk to them: HTTP/XML on
# <address>:2000 (the clients' fixed port) and the DAQ sample stream on <address>:2001.
#   python3 fielddevice.py [address]      (default 127.0.0.1; a loopback address)
# Services: daq, fom, motor, deployments, productInfo, clock, power. The DAQs' channels stream simulated
# samples; the motors move over time; the deployments' files (data.txt, *_def.xml, daqCalibrations.xml,
# fom_1.txt, and the EC ec_def.xml, data.dat, vector.dat) are built from the same simulation.
# The first stdout line is the address once it listens; each stdin line is a question about the state
# (see inspect), answered on one line; the stand-in ends when stdin closes.
import math, socket, socketserver, struct, sys, threading, time
from datetime import datetime, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs
from xml.sax.saxutils import escape

PORT = 2000
STREAM_PORT = 2001
SERIAL = "1410"
APP_ID = "fmm_2.1"
SECTION = '<section serializerVersion="1.0.0" version="1.0.0">%s</section>'

# DAQ id, locator, label, sample frequency, channels (label, sensorType, calibrationType, unit prefix, unit, base)
DAQS = [
    (1, "dev1@daq", "Amp", 8, [("Ch 1", "Oxygen", "Manual", "m", "V", 10.0),
                               ("Ch 2", "pH", "Manual", "m", "V", 20.0)]),
    (2, "p1_1@firestingII", "FOM 1.1", 8, [("Oxygen", "Oxygen", "TwoPoint", "", "\u00b0", 30.0),
                                           ("Temperature", "Temperature", "None", "", "\u00b0C", 40.0)]),
]
# the manual calibration of Ch 1 (raw, calibrated): calibrated = (raw - 9) * 100
CALIBRATION = [(9.0, 0.0), (11.0, 200.0)]


def sample(daq_id, channel, n):
    """The n-th sample of a channel: its base value plus a slow wave of amplitude 1."""
    base = [c for d in DAQS if d[0] == daq_id for c in d[4]][channel][5]
    return base + math.sin(2 * math.pi * n / 40.0)


def calibrated(raw):
    (x0, y0), (x1, y1) = CALIBRATION
    return y0 + (raw - x0) * (y1 - y0) / (x1 - x0)


def velocity(n):
    return (round(0.2 * math.sin(n / 8.0), 3), round(0.1 * math.cos(n / 8.0), 3), round(-0.05 + 0.001 * n, 3))


def pressure(n):
    return round(10.0 + 0.01 * n, 3)


class Motor:
    def __init__(self, locator, label):
        self.locator, self.label = locator, label
        self.position, self.type, self.arg = 0.0, "Stopped", 0.0
        self.start, self.target, self.speed, self.since = 0.0, 0.0, 0.0, 0.0

    def now(self):
        """Moves on by speed (mm/s) since the last command; stops at the target."""
        if self.type != "Stopped":
            moved = self.start + self.speed * (time.time() - self.since)
            if self.type in ("MovingTo", "MovingBy") and (moved - self.target) * (1 if self.speed > 0 else -1) >= 0:
                self.position, self.type = self.target, "Stopped"
            else:
                self.position = moved
        return self.position

    def move(self, kind, target, speed, arg):
        self.now()
        self.start, self.target, self.since, self.type, self.arg = self.position, target, time.time(), kind, arg
        self.speed = abs(speed) / 100.0 * (1 if target >= self.position else -1)
        if kind != "Started" and target == self.position:
            self.type = "Stopped"


class State:
    def __init__(self):
        self.lock = threading.Lock()
        self.started = time.time()
        self.clock_offset = 0.0
        self.sensor_codes = {}
        self.calibrations = []
        self.motors = [Motor("m1", "Motor 1"), Motor("m2", "Motor 2")]
        self.failures = {}
        self.sent = {}
        stamp = datetime.now().replace(microsecond=0) - timedelta(hours=1)
        self.deployments = {
            1: ("Logger run 1/2", "logger", stamp),
            2: ("Profile run", "profiling", stamp + timedelta(minutes=10)),
            3: ("EC run", "ec", stamp + timedelta(minutes=20)),
        }

    def fail(self, path):
        """True when a failure was asked for this path (see inspect 'fail')."""
        if self.failures.get(path, 0) > 0:
            self.failures[path] -= 1
            return True
        return False


state = State()


# ---- deployment files, built from the simulation -------------------------------------------------

def csv_meta(columns):
    body = ""
    for kind, props in columns:
        body += '<column type="%s">%s</column>' % (kind, "".join(
            '<property name="%s">%s</property>' % (k, escape(v)) for k, v in props.items()))
    return SECTION % ("<csvMeta>%s</csvMeta>" % body)


def daq_column(label, sensor_type, calibrated_column, index, locator, calibration_type, prefix, unit):
    return ("daq", {"sensorType": sensor_type, "isCalibrated": "true" if calibrated_column else "false",
                    "index": str(index), "locator": locator, "calibrationType": calibration_type,
                    "valuePrefix": prefix, "valueUnit": unit, "label": label})


def rows_text(header, rows):
    return "\t".join(header) + "\r\n" + "".join("\t".join(row) + "\r\n" for row in rows)


def stamp_text(t):
    return t.strftime("%d%m%Y %H%M%S.") + "%03d" % (t.microsecond // 1000)


def logger_data(stamp, count, first, group_of=lambda i: 0, motors=False):
    """data.txt of the amplifier DAQ: Ch 1 raw and calibrated, Ch 2 raw, the motors, GroupId."""
    columns = [("time", {"label": "Time"}),
               daq_column("Ch 1", "Oxygen", False, 0, "dev1@daq", "Manual", "m", "V"),
               daq_column("Ch 1", "Oxygen", True, 0, "dev1@daq", "Manual", "\u00b5", "mol/L"),
               daq_column("Ch 2", "pH", False, 1, "dev1@daq", "Manual", "m", "V")]
    header = ["Time", "Ch 1 [mV]", "Ch 1 [\u00b5mol/L]", "Ch 2 [mV]"]
    if motors:
        columns += [("motor", {"label": "Motor 1", "axis": "Z"}), ("motor", {"label": "Motor 2", "axis": "X"})]
        header += ["Motor 1 [mm]", "Motor 2 [mm]"]
    columns.append(("groupId", {"label": "GroupId"}))
    header.append("GroupId")
    rows = []
    for i in range(count):
        n = first + i
        raw1, raw2 = sample(1, 0, n), sample(1, 1, n)
        row = [stamp_text(stamp + timedelta(seconds=i)), "%.4f" % raw1, "%.4f" % calibrated(raw1), "%.4f" % raw2]
        if motors:
            row += ["%.3f" % (1.0 + 0.5 * (i % 4)), "%.3f" % (2.5 * (i // 4))]
        rows.append(row + [str(group_of(i))])
    return rows_text(header, rows), csv_meta(columns)


def fom_data(stamp, count, group):
    """fom_1.txt of the field optode: oxygen phase and its calibrated value, temperature, GroupId."""
    columns = [("time", {"label": "Time"}),
               daq_column("Oxygen", "Oxygen", False, 0, "p1_1@firestingII", "TwoPoint", "", "\u00b0"),
               daq_column("Oxygen", "Oxygen", True, 0, "p1_1@firestingII", "TwoPoint", "\u00b5", "mol/L"),
               daq_column("Temperature", "Temperature", False, 1, "p1_1@firestingII", "None", "", "\u00b0C"),
               ("groupId", {"label": "GroupId"})]
    rows = []
    for i in range(count):
        dphi = sample(2, 0, i)
        rows.append([stamp_text(stamp + timedelta(seconds=i)), "%.4f" % dphi, "%.4f" % (dphi * 2),
                     "%.4f" % sample(2, 1, i), str(group)])
    return rows_text(["Time", "Oxygen [\u00b0]", "Oxygen [\u00b5mol/L]", "Temperature [\u00b0C]", "GroupId"], rows), csv_meta(columns)


def daq_calibrations(stamp):
    points = "".join('<point x="%g" y="%g"/>' % p for p in CALIBRATION)
    return SECTION % ('<calibrationData><calibration locator="dev1@daq" channelIndex="0"><creationTimestamp>%s'
                      '</creationTimestamp><type>Manual</type><data><points>%s</points></data></calibration>'
                      '</calibrationData>' % (stamp.strftime("%d%m%Y %H%M%S"), points))


def binary_definition(locator, label, frequency, clock, channels):
    return SECTION % ('<binaryData locator="%s" label="%s" sampleFrequency="%d" clock="%d">%s</binaryData>' % (
        locator, label, frequency, clock, "".join(
            '<channel index="%d" label="%s" sensorType="%s" calibrationType="None" rawUnit="%s" unit="%s"/>'
            % (i, l, t, u, u) for i, (l, t, u) in enumerate(channels))))


def nortek_packet(words):
    """A Nortek packet of 16-bit words; the last word is the checksum 0xB58C + sum of the others."""
    data = struct.pack("<%dH" % len(words), *words)
    return data + struct.pack("<H", (0xB58C + sum(words)) & 0xFFFF)


def vector_data(count):
    """vector.dat: a system packet (temperature 21.5 degC) every 16 velocity packets."""
    out = b""
    for n in range(count):
        if n % 16 == 0:
            system = bytearray(26)
            system[0:4] = bytes([0xA5, 0x11, 14, 0])
            system[20:22] = struct.pack("<H", 2150)
            out += nortek_packet(list(struct.unpack("<13H", bytes(system))))
        vx, vy, vz = velocity(n)
        p = int(round(pressure(n) * 1000))
        packet = bytearray(22)
        packet[0:4] = bytes([0xA5, 0x10, 0, n % 256])
        packet[4] = p >> 16
        packet[6:8] = struct.pack("<H", p & 0xFFFF)
        packet[10:16] = struct.pack("<3h", int(round(vx * 1000)), int(round(vy * 1000)), int(round(vz * 1000)))
        out += nortek_packet(list(struct.unpack("<11H", bytes(packet))))
    return out


def binary_data(count):
    """data.dat: the amplifier DAQ's two channels, no time stamps (flags 0x0004)."""
    out = bytes([0x0F, 0x0E, 0x0E, 0x0B, 1, 0, 0, 2]) + struct.pack("<H", 0x0004)
    for n in range(count):
        out += struct.pack("<2f", sample(1, 0, n), sample(1, 1, n))
    return out


def deployment_files(deployment_id):
    """The deployment's files by name: (version, bytes)."""
    name, kind, stamp = state.deployments[deployment_id]
    files = {}
    if kind == "logger":
        data, meta = logger_data(stamp, 6, 0)
        fom, fom_meta = fom_data(stamp + timedelta(seconds=10), 6, 1)
        files = {"data.txt": ("1.1.0", data), "data_def.xml": (None, meta),
                 "daqCalibrations.xml": (None, daq_calibrations(stamp)),
                 "fom_1.txt": ("1.1.0", fom), "fom_1_def.xml": (None, fom_meta)}
    elif kind == "profiling":
        data, meta = logger_data(stamp, 8, 0, group_of=lambda i: i // 4, motors=True)
        files = {"data.txt": ("1.1.0", data), "data_def.xml": (None, meta),
                 "daqCalibrations.xml": (None, daq_calibrations(stamp))}
    elif kind == "ec":
        base = int(time.mktime(stamp.timetuple()))
        files = {"ec_def.xml": (None, SECTION % (
                     '<timeLine id="0" timeBase="%d"/><osc id="0" rate="16"/>'
                     '<clock id="0" timeLine="0" osc="0" divider="1"/><clock id="1" timeLine="0" osc="0" divider="2"/>'
                     '<vector clock="0"/>' % base)),
                 "data.dat": (None, binary_data(40)),
                 "data_binary_def.xml": (None, binary_definition("dev1@daq", "Amp", 8, 1, [
                     ("Ch 1", "Oxygen", "mV"), ("Ch 2", "pH", "mV")])),
                 "vector.dat": (None, vector_data(80)),
                 "vector_binary_def.xml": (None, binary_definition("dev1@nortekVector", "Vector", 16, 0, [
                     ("Velocity X", "Speed", "m/s"), ("Velocity Y", "Speed", "m/s"), ("Velocity Z", "Speed", "m/s"),
                     ("Pressure", "Pressure", "dbar"), ("Temperature", "Temperature", "\u00b0C")]))}
    return {k: (v, c if isinstance(c, bytes) else c.encode("utf-8")) for k, (v, c) in files.items()}


# ---- the services ---------------------------------------------------------------------------------

class BadRequest(Exception):
    pass


def value(text):
    return "<response><value>%s</value></response>" % text


def find_motor(q):
    for motor in state.motors:
        if motor.locator == q.get("locator"):
            return motor
    raise BadRequest()


def find_channel(q):
    for daq_id, locator, _, _, channels in DAQS:
        if locator == q.get("locator") and 0 <= int(q.get("channelIdx", -1)) < len(channels):
            return daq_id, int(q["channelIdx"])
    raise BadRequest()


def daq_list():
    body = "<streamPort>%d</streamPort>" % STREAM_PORT
    for daq_id, locator, label, frequency, channels in DAQS:
        body += '<daq id="%d" locator="%s"><label>%s</label><channelCount>%d</channelCount><sampleFrequency>%d</sampleFrequency>' % (
            daq_id, locator, escape(label), len(channels), frequency)
        for i, (l, sensor_type, calibration_type, prefix, unit, _) in enumerate(channels):
            body += ('<channel index="%d"><label>%s</label><sensorType>%s</sensorType><calibrationType>%s</calibrationType>'
                     '<valueSpec><unit>%s</unit><prefix>%s</prefix><precision>3</precision></valueSpec></channel>') % (
                i, escape(l), sensor_type, calibration_type, escape(unit), escape(prefix))
        body += "</daq>"
    return "<response>%s</response>" % body


def deployments_list():
    body = ""
    for deployment_id, (name, kind, stamp) in sorted(state.deployments.items()):
        files = deployment_files(deployment_id)
        body += ('<deployment id="%d"><name>%s</name><result>Completed</result><sequenceName>%s sequence</sequenceName>'
                 '<timestamp>%s</timestamp><dataSize>%d</dataSize><files>%s</files></deployment>') % (
            deployment_id, escape(name), kind, stamp.strftime("%d%m%Y_%H%M%S"), sum(len(c) for _, c in files.values()),
            "".join(('<file version="%s">%s</file>' % (v, f)) if v else "<file>%s</file>" % f for f, (v, _) in files.items()))
    return "<response><deployments>%s</deployments></response>" % body


def operation(service, op, q):
    """The XML answer of a service operation; BadRequest for what the device would refuse."""
    now = time.time()
    if service == "daq":
        if op == "list":
            return daq_list()
        if op in ("calibrateHi", "calibrateLo"):
            state.calibrations.append((op,) + find_channel(q))
            return "<response/>"
    elif service == "fom":
        key = find_channel(q)
        if op == "getSensorCode":
            return value(state.sensor_codes.get(key, 0))
        if op == "setSensorCode":
            state.sensor_codes[key] = int(q["value"])
            return "<response/>"
        if op == "measure":
            return value("%.4f" % sample(key[0], key[1], int((now - state.started) * 4)))
    elif service == "motor":
        if op == "list":
            return "<response><motors>%s</motors></response>" % "".join(
                ('<motor locator="%s"><label>%s</label><stepSize>0.001</stepSize><canGetPosition>true</canGetPosition>'
                 '<canMoveTo>true</canMoveTo><canMoveBy>true</canMoveBy><isCalibrated>true</isCalibrated></motor>')
                % (m.locator, m.label) for m in state.motors)
        motor = find_motor(q)
        if op == "status":
            position = motor.now()
            return "<response><status><type>%s</type><arg>%g</arg><position>%.4f</position></status></response>" % (
                motor.type, motor.arg, position)
        if op == "setPosition":
            motor.now()
            motor.position, motor.type = float(q["value"]), "Stopped"
            return "<response/>"
        if op == "moveTo":
            motor.move("MovingTo", float(q["position"]), float(q["speed"]), float(q["position"]))
            return "<response/>"
        if op == "moveBy":
            motor.move("MovingBy", motor.now() + float(q["distance"]), float(q["speed"]), float(q["distance"]))
            return "<response/>"
        if op == "start":
            speed = float(q["speed"])
            motor.move("Started", motor.now() + (1e9 if speed >= 0 else -1e9), speed, speed)
            return "<response/>"
        if op == "stop":
            motor.now()
            motor.type = "Stopped"
            return "<response/>"
    elif service == "deployments":
        if op == "list":
            return deployments_list()
        deployment_id = int(q.get("id", -1))
        if deployment_id not in state.deployments:
            raise BadRequest()
        if op == "delete":
            del state.deployments[deployment_id]
            return "<response/>"
        if op == "data":
            files = deployment_files(deployment_id)
            if q.get("file") not in files:
                raise BadRequest()
            return files[q["file"]][1]
    elif service == "productInfo":
        if op == "app":
            return "<response><id>%s</id><version>2.1.0</version></response>" % APP_ID
        if op == "hw":
            return "<response><serial>%s</serial></response>" % SERIAL
    elif service == "clock":
        if op == "get":
            return value(datetime.fromtimestamp(now + state.clock_offset).strftime("%d%m%Y_%H%M%S"))
        if op == "set":
            state.clock_offset = datetime.strptime(q["value"], "%d%m%Y_%H%M%S").timestamp() - now
            return "<response/>"
    elif service == "power":
        capacity = max(0, 100 - int((now - state.started) / 60))
        if op == "supplyType":
            return value("Battery")
        if op == "capacity":
            return value(capacity)
        if op == "batteryState":
            return value("OK" if capacity > 20 else "Low" if capacity > 10 else "Critical")
        if op == "remainingTime":
            return value(capacity * 360)
    raise BadRequest()


SERVICES = [("daq", "1.0.0"), ("fom", "1.0.0"), ("motor", "1.0.0"), ("deployments", "1.0.0"),
            ("productInfo", "5.0.0"), ("clock", "1.0.0"), ("power", "1.0.0")]


class Handler(BaseHTTPRequestHandler):
    def answer(self):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        parts = url.path.strip("/").split("/")
        try:
            with state.lock:
                if state.fail(url.path):
                    raise BadRequest()
                if parts == ["list"]:
                    body = '<services serializerVersion="1.0.0" version="1.0.0"><services>%s</services></services>' % "".join(
                        '<service typeId="%s" id="%s" version="%s"/>' % (s, s, v) for s, v in SERVICES)
                elif len(parts) == 3 and parts[0] == "service":
                    body = operation(parts[1], parts[2], q)
                else:
                    raise BadRequest()
            status = 200
        except (BadRequest, KeyError, ValueError):
            status, body = 400, "<error/>"
        data = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/xml")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_GET = do_POST = answer

    def log_message(self, *args):
        pass


class StreamHandler(socketserver.BaseRequestHandler):
    """Sends every DAQ's samples four times a second: frames of [daq id, sample count, samples] in
    network byte order, the channels of a sample interleaved."""

    def handle(self):
        n = {d[0]: 0 for d in DAQS}
        try:
            while True:
                for daq_id, _, _, frequency, channels in DAQS:
                    values = []
                    for _ in range(frequency // 4):
                        values += [sample(daq_id, c, n[daq_id]) for c in range(len(channels))]
                        n[daq_id] += 1
                    self.request.sendall(struct.pack(">II%df" % len(values), daq_id, len(values), *values))
                    with state.lock:
                        for c in range(len(channels)):
                            sent = values[c::len(channels)]
                            low, high, count = state.sent.get((daq_id, c), (min(sent), max(sent), 0))
                            state.sent[(daq_id, c)] = (min(low, min(sent)), max(high, max(sent)), count + len(sent))
                time.sleep(0.25)
        except OSError:
            pass


def inspect(line):
    """Questions: 'position <locator>' (mm); 'sent <daq id> <channel>' (min max count of the streamed
    samples); 'fail <path> <n>' (the next n requests to the path answer 400); 'deployments' (ids);
    'sample <daq id> <channel> <n>'; 'vector <n>' (vx vy vz pressure of the n-th vector packet)."""
    words = line.split()
    with state.lock:
        if words[0] == "position":
            return "%.4f" % find_motor({"locator": words[1]}).now()
        if words[0] == "sent":
            return "%.6f %.6f %d" % state.sent.get((int(words[1]), int(words[2])), (0, 0, 0))
        if words[0] == "fail":
            state.failures[words[1]] = int(words[2])
            return "ok"
        if words[0] == "deployments":
            return " ".join(str(i) for i in sorted(state.deployments))
        if words[0] == "sample":
            return "%.6f" % sample(int(words[1]), int(words[2]), int(words[3]))
        if words[0] == "vector":
            return "%g %g %g %g" % (velocity(int(words[1])) + (pressure(int(words[1])),))
    return "?"


def main():
    address = sys.argv[1] if len(sys.argv) > 1 else "127.0.0.1"
    ThreadingHTTPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    http = ThreadingHTTPServer((address, PORT), Handler)
    http.daemon_threads = True
    stream = socketserver.ThreadingTCPServer((address, STREAM_PORT), StreamHandler)
    stream.daemon_threads = True
    threading.Thread(target=http.serve_forever, daemon=True).start()
    threading.Thread(target=stream.serve_forever, daemon=True).start()
    print(address, flush=True)
    for line in sys.stdin:
        print(inspect(line.strip()) if line.strip() else "", flush=True)


if __name__ == "__main__":
    main()
