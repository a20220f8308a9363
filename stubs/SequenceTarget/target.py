#!/usr/bin/env python3
"""Stand-in for a SequenceTool target device, on one loopback address (the first argument).

It serves what the SequenceTool connects to: the SystemInfo service (port 9089) and the LPI v3.0
service (port 9090) over PririNix framing, and the TelvaLio HTTP services clock and deployments
(port 2000). It is not a sequencer: a run walks the step ids written at the start of the lines of
the script it was sent, one step every STEP_SECONDS, and then completes. It keeps its own small
tool set and configuration schema, the sequences deployed to it with their associated data, the
active sequence, stored expressions (the names `step`, the step id a run is at, and `steps`, the
number of steps it has walked), log entries of what it did, a clock, and for every run of a
deployed sequence a deployment record with a file of the steps walked.

It prints "ready" once it listens, and ends when its standard input closes.
"""
import hashlib
import http.server
import re
import socket
import socketserver
import struct
import sys
import threading
import time
import urllib.parse
from datetime import datetime, timedelta

ADDRESS = sys.argv[1] if len(sys.argv) > 1 else '127.0.0.1'
STEP_SECONDS = 0.3
SYSTEMINFO_FINGERPRINT = b'2F54CCC11587369B09EF814CA9DB5DD0'
LPI_FINGERPRINT = b'CF34F653CE4E3E1F7C13BD317D623492'

# Wire enums
RUNNING, PAUSED, COMPLETED, INTERRUPTED = 0, 1, 2, 3
GETTER, GETTER_AND_SETTER, SETTER = 0, 1, 2
VOID, BOOLEAN, NUMBER, STRING = 0, 1, 2, 3
ENUM_SETTING, STRING_SETTING, FILELEAF_SETTING, INTEGER_SETTING = 0, 1, 2, 3
INFO = 3
EVAL_OK, EVAL_INVALID, EVAL_SIDE_EFFECTS, EVAL_NOT_RUNNING = 0, 1, 2, 3

# (name, [(method, type, return type, [(argument type, name, default, description)], description, tool set, duration)])
TOOLS = [
    ('Pump', [('Rate', GETTER_AND_SETTER, NUMBER, [(NUMBER, 'rate', '1.5', 'ml/min')], 'Pump rate', 5, '0.5'),
              ('Prime', SETTER, VOID, [], 'Fills the tubes', 10, '2')]),
    ('Valve', [('Open', SETTER, VOID, [(BOOLEAN, 'open', 'TRUE', 'Open or close')], 'Opens or closes the valve', 0, '1')]),
]
# (group, [(type, name, friendly name, description, default, domain)])
SCHEMA = [('Run', [(INTEGER_SETTING, 'MaxTime', 'Maximum time', 'Seconds a run may take', '60', '1:3600'),
                   (ENUM_SETTING, 'Mode', 'Mode', 'How fast the pump runs', 'Normal', 'Normal:Fast')])]


def pack_uint(v): return struct.pack('>I', v & 0xFFFFFFFF)
def pack_int(v): return struct.pack('>i', v)
def pack_bool(v): return b'\xff' if v else b'\x00'
def pack_string(s):
    data = s.encode('utf-8')
    return pack_uint(len(data)) + data
def pack_list(items, pack): return pack_uint(len(items)) + b''.join(pack(i) for i in items)


class Reader:
    def __init__(self, data): self.data, self.pos = data, 0
    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        self.pos += n
        return chunk
    def uint(self): return struct.unpack('>I', self.take(4))[0]
    def int(self): return struct.unpack('>i', self.take(4))[0]
    def bool(self): return self.take(1) != b'\x00'
    def string(self): return self.take(self.uint()).decode('utf-8')
    def config(self): return [(self.string(), self.string()) for _ in range(self.uint())]


class Target:
    """The device's state; every change happens under its lock."""

    def __init__(self):
        self.lock = threading.RLock()
        self.connections = []
        self.state = COMPLETED
        self.sequences = {}
        self.next_sequence_id = 1
        self.active_id = 0
        self.runs = {}
        self.next_run_id = 1
        self.current = None
        self.expressions = {}
        self.next_expression_id = 1
        self.log = []
        self.clock_offset = timedelta()
        self.deployments = []
        self.next_deployment_id = 1

    def add_log(self, message):
        with self.lock:
            self.log.append((int(time.time()), INFO, 'sequencer', message))
            self.broadcast(2)

    def broadcast(self, event, monitoring_only=False):
        for connection in list(self.connections):
            if not monitoring_only or connection.monitoring:
                connection.send_event(event)

    def start_run(self, script, sequence_id, manual):
        with self.lock:
            if self.current is not None and self.runs[self.current]['state'] in (RUNNING, PAUSED):
                self.runs[self.current]['state'] = INTERRUPTED
            run_id = self.next_run_id
            self.next_run_id += 1
            steps = [int(m.group(1)) for m in re.finditer(r'^\s*(\d+) ', script, re.M)]
            self.runs = {k: v for k, v in self.runs.items() if v['sequence'] != 0 or k == self.current}
            self.runs[run_id] = {'script': script, 'sequence': sequence_id, 'steps': steps, 'index': 0,
                                 'walked': [(self.now(), s) for s in steps[:1]], 'state': RUNNING, 'data': {}, 'manual': manual}
            self.current = run_id
            self.state = RUNNING
            self.broadcast(0)
            kind = 'manual run' if manual else 'run of sequence %d' % sequence_id if sequence_id else 'run'
            self.add_log('Started %s %d with %d steps' % (kind, run_id, len(steps)))
        threading.Thread(target=self.walk, args=(run_id,), daemon=True).start()
        return run_id

    def walk(self, run_id):
        run = self.runs[run_id]
        while True:
            time.sleep(STEP_SECONDS)
            with self.lock:
                if run['state'] == PAUSED:
                    continue
                if run['state'] != RUNNING:
                    return
                run['index'] += 1
                if run['index'] >= len(run['steps']):
                    self.finish(run_id, COMPLETED)
                    return
                run['walked'].append((self.now(), run['steps'][run['index']]))
                self.broadcast(1, monitoring_only=True)

    def finish(self, run_id, state):
        run = self.runs[run_id]
        run['state'] = state
        if self.current == run_id:
            self.state = state
        if run['sequence']:
            sequence = self.sequences.get(run['sequence'])
            name = sequence['name'] if sequence else '?'
            rows = ''.join('%s;%d\n' % (t.strftime('%Y-%m-%d %H:%M:%S'), s) for t, s in run['walked'])
            self.deployments.append({'id': self.next_deployment_id, 'name': '%s run %d' % (name, run_id),
                                     'result': 'Completed' if state == COMPLETED else 'Interrupted',
                                     'sequenceName': name, 'timestamp': self.now(),
                                     'files': {'steps.csv': ('time;step\n' + rows).encode('ascii')}})
            self.next_deployment_id += 1
        self.broadcast(0)
        self.broadcast(1, monitoring_only=True)
        self.add_log('Run %d %s after %d steps' % (run_id, 'completed' if state == COMPLETED else 'interrupted', len(run['walked'])))

    def step_id(self, run_id):
        run = self.runs.get(run_id)
        if run is None or run['state'] not in (RUNNING, PAUSED) or run['index'] >= len(run['steps']):
            return -1
        return run['steps'][run['index']]

    def evaluate(self, text):
        """(result, value type, value) of an expression over the current run."""
        text = text.strip()
        if '(' in text:
            return EVAL_SIDE_EFFECTS, VOID, ''
        if re.fullmatch(r'-?\d+(\.\d+)?', text):
            return EVAL_OK, NUMBER, text
        if text not in ('step', 'steps'):
            return EVAL_INVALID, VOID, ''
        if self.current is None:
            return EVAL_NOT_RUNNING, VOID, ''
        run = self.runs[self.current]
        value = len(run['walked']) if text == 'steps' else self.step_id(self.current)
        return EVAL_OK, NUMBER, str(value)

    def now(self):
        return datetime.now() + self.clock_offset


TARGET = Target()


class PririNixConnection(socketserver.BaseRequestHandler):
    """One client of a PririNix service: handshake, then call frames answered in order."""
    fingerprint = None
    methods = {}

    def setup(self):
        self.send_lock = threading.Lock()
        self.monitoring = False
        self.log_cursor = len(TARGET.log)

    def send_frame(self, frame_type, payload):
        with self.send_lock:
            self.request.sendall(pack_uint(len(payload)) + pack_uint(frame_type) + payload)

    def send_event(self, event):
        try:
            self.send_frame(1, pack_uint(event))
        except OSError:
            pass

    def receive(self, count):
        data = b''
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def handle(self):
        self.request.sendall(pack_uint(1) + self.fingerprint + b'\x00')
        with TARGET.lock:
            TARGET.connections.append(self)
        try:
            while True:
                header = self.receive(8)
                if header is None:
                    return
                call = Reader(self.receive(struct.unpack('>I', header[:4])[0]))
                method_id, request_id = call.uint(), call.uint()
                with TARGET.lock:
                    result = self.methods[method_id](self, call)
                self.send_frame(0, pack_uint(request_id) + b'\x00\x00' + result)
        except OSError:
            pass
        finally:
            with TARGET.lock:
                TARGET.connections.remove(self)


def pack_version(v): return b''.join(pack_int(p) for p in v)


class SystemInfoConnection(PririNixConnection):
    fingerprint = SYSTEMINFO_FINGERPRINT
    methods = {
        1: lambda c, a: pack_version((3, 0, 0)),
        2: lambda c, a: pack_string('Sequencer stand-in'),
        3: lambda c, a: pack_version((1, 0, 0)),
    }


def pack_tool(tool):
    name, methods = tool
    def method(m):
        mname, mtype, rtype, args, desc, toolset, duration = m
        return (pack_string(mname) + pack_uint(mtype) + pack_uint(rtype)
                + pack_list(args, lambda a: pack_uint(a[0]) + pack_string(a[1]) + pack_string(a[2]) + pack_string(a[3]))
                + pack_string(desc) + pack_int(toolset) + pack_string(duration))
    return pack_string(name) + pack_list(methods, method)


def pack_group(group):
    name, settings = group
    return pack_string(name) + pack_list(settings, lambda s: pack_uint(s[0]) + b''.join(pack_string(t) for t in s[1:]))


def pack_record(item):
    sequence_id, sequence = item
    return pack_int(sequence_id) + pack_string(sequence['name']) + pack_int(sequence['created'])


def run(c, a):
    config, script, manual = a.config(), a.string(), a.bool()
    return pack_int(TARGET.start_run(script, 0, manual))


def sequence_by_id(c, a):
    sequence_id = a.int()
    found = [(sequence_id, TARGET.sequences[sequence_id])] if sequence_id in TARGET.sequences else []
    return pack_list(found, pack_record)


def deploy(c, a):
    name, config, script, duration, set_active, replace = a.string(), a.config(), a.string(), a.int(), a.bool(), a.bool()
    existing = [i for i, s in TARGET.sequences.items() if s['name'] == name]
    if existing and not replace:
        return pack_bool(False) + pack_int(0)
    sequence_id = existing[0] if existing else TARGET.next_sequence_id
    if not existing:
        TARGET.next_sequence_id += 1
    TARGET.sequences[sequence_id] = {'name': name, 'script': script, 'config': config, 'duration': duration,
                                     'created': int(time.time()), 'data': {}}
    if set_active:
        TARGET.active_id = sequence_id
    TARGET.add_log('Deployed sequence %d "%s"' % (sequence_id, name))
    return pack_bool(True) + pack_int(sequence_id)


def run_deployed(c, a):
    sequence = TARGET.sequences.get(a.int())
    if sequence is None:
        return pack_bool(False)
    TARGET.start_run(sequence['script'], [i for i, s in TARGET.sequences.items() if s is sequence][0], False)
    return pack_bool(True)


def pause(c, a):
    run = TARGET.runs.get(TARGET.current)
    if run is None or run['state'] != RUNNING:
        return pack_bool(False)
    run['state'] = TARGET.state = PAUSED
    TARGET.broadcast(0)
    return pack_bool(True)


def resume(c, a):
    run = TARGET.runs.get(TARGET.current)
    if run is None or run['state'] != PAUSED:
        return pack_bool(False)
    run['state'] = TARGET.state = RUNNING
    TARGET.broadcast(0)
    return pack_bool(True)


def stop(c, a):
    run = TARGET.runs.get(TARGET.current)
    if run is not None and run['state'] in (RUNNING, PAUSED):
        TARGET.finish(TARGET.current, INTERRUPTED)
    return b''


def begin_monitor(c, a):
    c.monitoring = True
    run = TARGET.runs.get(TARGET.current)
    if run is None:
        return pack_bool(False) + pack_int(0) + pack_int(0) + pack_string('0' * 32)
    fingerprint = hashlib.md5(run['script'].encode('ascii', 'replace')).hexdigest().upper()
    return pack_bool(True) + pack_int(run['sequence']) + pack_int(TARGET.current) + pack_string(fingerprint)


def end_monitor(c, a):
    c.monitoring = False
    return b''


def pack_evaluation(result):
    return pack_uint(result[0]) + pack_uint(result[1]) + pack_string(result[2])


def evaluate_stored(c, a):
    text = TARGET.expressions.get(a.int())
    return pack_evaluation(TARGET.evaluate(text) if text is not None else (EVAL_INVALID, VOID, ''))


def store_expression(c, a):
    text = a.string()
    result = TARGET.evaluate(text)[0]
    if result in (EVAL_INVALID, EVAL_SIDE_EFFECTS):
        return pack_uint(result) + pack_int(0)
    TARGET.expressions[TARGET.next_expression_id] = text
    TARGET.next_expression_id += 1
    return pack_uint(0) + pack_int(TARGET.next_expression_id - 1)


def delete_sequence(c, a):
    sequence_id = a.int()
    run = TARGET.runs.get(TARGET.current)
    if sequence_id not in TARGET.sequences or (run and run['sequence'] == sequence_id and run['state'] in (RUNNING, PAUSED)):
        return pack_bool(False)
    del TARGET.sequences[sequence_id]
    if TARGET.active_id == sequence_id:
        TARGET.active_id = 0
    TARGET.add_log('Deleted sequence %d' % sequence_id)
    return pack_bool(True)


def get_data(table):
    def get(c, a):
        item = table().get(a.int())
        data = item['data'].get(a.int()) if item else None
        return pack_bool(data is not None) + pack_string(data or '')
    return get


def set_data(table):
    def set_(c, a):
        item, key, data = table().get(a.int()), a.int(), a.string()
        if item is None:
            return pack_bool(False)
        item['data'][key] = data
        return pack_bool(True)
    return set_


def set_active(c, a):
    sequence_id = a.int()
    if sequence_id not in TARGET.sequences:
        return pack_bool(False)
    TARGET.active_id = sequence_id
    return pack_bool(True)


def log_entries(c, a):
    count = a.int()
    entries = TARGET.log[c.log_cursor:c.log_cursor + count]
    c.log_cursor += len(entries)
    return (pack_list(entries, lambda e: pack_int(e[0]) + pack_uint(e[1]) + pack_string(e[2]) + pack_string(e[3]))
            + pack_bool(False) + pack_bool(c.log_cursor < len(TARGET.log)))


class LpiConnection(PririNixConnection):
    fingerprint = LPI_FINGERPRINT
    methods = {
        1: lambda c, a: b'',
        2: lambda c, a: b'',
        3: lambda c, a: pack_uint(TARGET.state),
        4: lambda c, a: pack_list(TOOLS, pack_tool),
        5: run,
        6: lambda c, a: pack_list(sorted(TARGET.sequences.items()), pack_record),
        7: sequence_by_id,
        8: deploy,
        9: run_deployed,
        10: pause,
        11: resume,
        12: lambda c, a: pack_bool(False),
        13: begin_monitor,
        14: end_monitor,
        15: lambda c, a: pack_evaluation(TARGET.evaluate(a.string())),
        16: evaluate_stored,
        17: store_expression,
        18: lambda c, a: pack_bool(TARGET.expressions.pop(a.int(), None) is not None),
        19: lambda c, a: pack_int(TARGET.active_id),
        20: set_active,
        21: lambda c, a: pack_int(TARGET.step_id(a.int())),
        22: lambda c, a: pack_int(next((i for name in [a.string()] for i, s in TARGET.sequences.items() if s['name'] == name), -1)),
        23: delete_sequence,
        24: get_data(lambda: TARGET.sequences),
        25: get_data(lambda: TARGET.runs),
        26: set_data(lambda: TARGET.runs),
        27: set_data(lambda: TARGET.sequences),
        28: stop,
        29: lambda c, a: pack_list(SCHEMA, pack_group),
        30: log_entries,
    }


DATETIME_FORMAT = '%d%m%Y_%H%M%S'


class TelvaLioHandler(http.server.BaseHTTPRequestHandler):
    """The TelvaLio services: every operation is a POST answered with XML, file data a GET."""

    def log_message(self, *args):
        pass

    def reply(self, status, body, content_type='application/xml'):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.send_header('Connection', 'close')
        self.end_headers()
        self.wfile.write(body)
        self.close_connection = True

    def do_POST(self):
        url = urllib.parse.urlparse(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        with TARGET.lock:
            body = self.answer(url.path, query)
        if body is None:
            self.reply(400, b'<error/>')
        else:
            self.reply(200, ('<?xml version="1.0"?><response serializerVersion="1.0.0" version="1.0.0">%s</response>'
                             % body).encode('utf-8'))

    def do_GET(self):
        url = urllib.parse.urlparse(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        with TARGET.lock:
            deployment = next((d for d in TARGET.deployments if str(d['id']) == query.get('id')), None)
            data = deployment['files'].get(query.get('file')) if deployment and url.path == '/service/deployments/data' else None
        if data is None:
            self.reply(400, b'')
        else:
            self.reply(200, data, 'application/octet-stream')

    def answer(self, path, query):
        if path == '/list':
            return ('<services><service typeId="clock" id="clock" version="1.0.0"/>'
                    '<service typeId="deployments" id="deployments" version="1.0.0"/></services>')
        if path == '/service/clock/get':
            return '<value>%s</value>' % TARGET.now().strftime(DATETIME_FORMAT)
        if path == '/service/clock/set':
            try:
                TARGET.clock_offset = datetime.strptime(query.get('value', ''), DATETIME_FORMAT) - datetime.now()
            except ValueError:
                return None
            return ''
        if path == '/service/deployments/list':
            return ''.join(
                '<deployment id="%d"><name>%s</name><result>%s</result><sequenceName>%s</sequenceName>'
                '<timestamp>%s</timestamp><dataSize>%d</dataSize><files>%s</files></deployment>'
                % (d['id'], d['name'], d['result'], d['sequenceName'], d['timestamp'].strftime(DATETIME_FORMAT),
                   sum(len(f) for f in d['files'].values()),
                   ''.join('<file version="1.0.0">%s</file>' % f for f in d['files']))
                for d in TARGET.deployments)
        if path == '/service/deployments/delete':
            before = len(TARGET.deployments)
            TARGET.deployments = [d for d in TARGET.deployments if str(d['id']) != query.get('id')]
            return '' if len(TARGET.deployments) < before else None
        return None


def serve(port, handler):
    class Server(socketserver.ThreadingTCPServer):
        daemon_threads = True
        allow_reuse_address = True
    server = Server((ADDRESS, port), handler)
    threading.Thread(target=server.serve_forever, daemon=True).start()


def main():
    serve(9089, SystemInfoConnection)
    serve(9090, LpiConnection)
    class HttpServer(http.server.ThreadingHTTPServer):
        daemon_threads = True
        allow_reuse_address = True
    http_server = HttpServer((ADDRESS, 2000), TelvaLioHandler)
    threading.Thread(target=http_server.serve_forever, daemon=True).start()
    print('ready', flush=True)
    sys.stdin.read()


if __name__ == '__main__':
    main()
