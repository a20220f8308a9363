#!/usr/bin/env python3
# Stand-in for a BriteZa UniAmp amplifier, the device of the suite's serial driver
# (Suite.Device.BriteZa.Multimeter). It speaks the amplifier's protocol on a pseudo-terminal that
# stubs/PtyShim/ptylink.py links as /dev/ttyUSB<n>: a request is a JSON object ended by 0x03, a
# reply is a JSON object ended by 0x03 and two check bytes; the keys of a request say what is asked,
# an array with only the channel reads a setting, a longer one writes it. It keeps an fx-6 with
# three electrochemical sensors (channels 1-3), an optode (5), temperature (6), pressure (7) and two
# analog inputs (8, 9), each sensor with its EEPROM in the electrochemical or optical layout, and it
# computes the data poll from simulated channel signals over time.
# Lines on stdin ask about its state: "polarisation <ch>", "preamp <ch>", "eeprom <ch>" (the 32
# fields), and "unplug" / "plug" (remove and restore the /dev/ttyUSB<n> link, as pulling the cable).
# Standard library only.
import json, math, os, struct, sys, threading, time

sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "PtyShim"))
import ptylink

START = time.time()
SAMPLES = 10
lock = threading.Lock()


def half(x):
    return struct.unpack("<H", struct.pack("<e", x))[0]


def float_bits(x):
    return struct.unpack("<i", struct.pack("<f", x))[0]


def word(x):
    """An EEPROM field is a signed 32-bit word."""
    return struct.unpack("<i", struct.pack("<I", x & 0xFFFFFFFF))[0]


def electrochemical_eeprom(serial, fitting, size, pol, gain, anumber, slope, intercept):
    e = [0] * 32
    e[0] = (fitting << 24) | (size << 16)
    e[1] = serial
    e[2] = half(pol) | (gain << 16)
    e[3] = float_bits(anumber)
    e[6] = word((half(intercept) << 16) | half(slope))
    e[7], e[8], e[9], e[10] = 20000, 1013, 100, 1700000000
    return e


def optical_eeprom(serial, optode_type, phi0, phi100):
    e = [0] * 32
    e[0] = optode_type << 8
    e[1] = serial
    e[9], e[10], e[11], e[12], e[13], e[14], e[15] = phi0, phi100, 20000, 20000, 1013, 100, 1700000000
    return e


def wave(mean, amplitude, period):
    return lambda t: mean + amplitude * math.sin(2 * math.pi * t / period)


# channel -> common type, channel type, sensor type, settings, EEPROM and signal
channels = {
    1: dict(common=1, chtype=0, sensortype=0, pol=-800, preamp=2,
            eeprom=electrochemical_eeprom(1201, 3, 5, -800, 2, 0.02, 1.8, 4.0), signal=wave(150.0, 40.0, 60)),
    2: dict(common=1, chtype=1, sensortype=1, pol=80, preamp=1,
            eeprom=electrochemical_eeprom(1202, 2, 3, 80, 1, 0.03, 0.9, 1.5), signal=wave(20.0, 5.0, 45)),
    3: dict(common=1, chtype=128, sensortype=0x80, pol=0, preamp=0,
            eeprom=electrochemical_eeprom(1203, 1, 2, 0, 0, 0.0, -58.0, 410.0), signal=wave(-120.0, 10.0, 80)),
    5: dict(common=2, chtype=255, sensortype=0xFF, eeprom=optical_eeprom(0x01020003, 2, 53000, 21000),
            signal=wave(35.0, 3.0, 90)),
    6: dict(common=3, chtype=255, sensortype=0xFF, signal=wave(21.5, 0.3, 120)),
    7: dict(common=4, chtype=255, sensortype=0xFF, signal=wave(1013.2, 0.5, 300)),
    8: dict(common=5, chtype=128, sensortype=0xFF, signal=wave(1.25, 0.25, 30)),
    9: dict(common=5, chtype=128, sensortype=0xFF, signal=wave(2.5, 0.1, 40)),
}
for c in channels.values():
    c.setdefault("pol", 0)
    c.setdefault("preamp", 0)
    c.update(stox=[0, 0, 0], analogout=0, analogoutcal=[0, 0.0, 1.0], useTcal=0, usePcal=0)
analog_in = {8: 5, 9: 5}
state = dict(analog_in_activated=1, reset=0, opto_period=1, phi0=0.0, phi100=0.0)


def samples(ch, now):
    return [round(channels[ch]["signal"](now - (SAMPLES - 1 - i) * 0.099), 4) for i in range(SAMPLES)]


def data_poll():
    now = time.time() - START
    active = [1, 2, 3, 5, 6, 7] + ([8] if analog_in[8] else [])
    reply = {"adc1": samples(1, now), "adc2": samples(2, now), "adc3": samples(3, now),
             "temp": samples(6, now), "phi": round(channels[5]["signal"](now), 4),
             "pres": round(channels[7]["signal"](now), 4), "getactivechannels": active,
             "resetdetect": state["reset"], "OPTO": ["UREA 1 3 0 0 %d\r" % state["opto_period"]],
             "gettemptype": "1"}
    if analog_in[8]:
        reply["Ain1"] = samples(8, now)
    if analog_in[9]:
        reply["Ain2"] = samples(9, now)
    state["reset"] = 0
    return reply


def opto(command):
    words = command.split()
    if words[0] == "UWRT":
        channels[5]["eeprom"][int(words[3])] = int(words[4])
    elif words[0] in ("UCHI", "UCLO"):
        phi = channels[5]["signal"](time.time() - START)
        state["phi100" if words[0] == "UCHI" else "phi0"] = phi
    elif words[0] == "URMR":
        return "URMR 1 1 0 2 %.3f %.3f\r" % (state["phi0"], state["phi100"])
    return command


def answer(req):
    keys = set(req)
    ch = lambda key: int(req[key][0])
    if "getdevicename" in keys:
        flags = sum(1 << (c - 1) for c in (1, 2, 3, 5, 6, 7))
        return {"getchannelflags": flags, "getdevicename": "fx-6", "getserial": "4217",
                "gethwversion": [2, 1, 0], "getfwversion": [1, 0, 650]}
    if "data" in keys:
        return data_poll()
    if "getactivechannels" in keys:
        return {"getactivechannels": data_poll()["getactivechannels"], "gettemptype": "1"}
    reply = {}
    for key, value in req.items():
        c = channels.get(int(value[0])) if isinstance(value, list) and value and not isinstance(value[0], str) else None
        if key == "getcommonsettings":
            common = analog_in[ch(key)] if ch(key) in analog_in else (c["common"] if c else 0)
            reply[key] = [ch(key), common]
        elif key == "getchanneltype":
            reply[key] = [ch(key), c["chtype"] if c else 255]
        elif key == "getsensortype":
            reply[key] = [ch(key), c["sensortype"] if c else 255]
        elif key == "activateanalogin":
            if value:
                state["analog_in_activated"] = int(value[0])
            reply[key] = [state["analog_in_activated"]]
        elif key == "setcommonsettings":
            analog_in[ch(key)] = int(value[1])
            reply[key] = value
        elif key == "geteeprom":
            eeprom = c["eeprom"] if c and "eeprom" in c else [0] * 32
            reply[key] = [ch(key), eeprom[int(value[1])]] if len(value) > 1 else [ch(key)] + eeprom + [0]
        elif key == "seteeprom":
            c["eeprom"][int(value[1])] = int(value[2])
            reply[key] = value
        elif key == "setcalibration":
            _, pol, gain, unit, anumber, _, _, _, _, slope, intercept, temp, pres, rh, epoch = value
            e = c["eeprom"]
            e[12] = word(half(pol) | (int(gain) & 0xFF) << 16 | (int(unit) & 0xFF) << 24)
            e[13] = float_bits(anumber)
            e[16] = word((half(intercept) << 16) | half(slope))
            e[17], e[18], e[19], e[20] = int(temp), int(pres), int(rh), int(epoch)
            reply[key] = value
        elif key in ("setpolarisation", "setpreamprange"):
            name = "pol" if key == "setpolarisation" else "preamp"
            if len(value) > 1:
                c[name] = int(value[1])
            reply[key] = [ch(key), c[name]]
        elif key == "stox":
            if len(value) > 1:
                c["stox"] = [int(v) for v in value[1:4]]
            reply[key] = [ch(key)] + c["stox"]
        elif key == "stoxon":
            c["stox"][2] = int(value[1])
            reply[key] = value
        elif key in ("analogout", "analogout_useTcal", "analogout_usePcal"):
            name = {"analogout": "analogout", "analogout_useTcal": "useTcal", "analogout_usePcal": "usePcal"}[key]
            if len(value) > 1:
                c[name] = int(value[1])
            reply[key] = [ch(key), c[name]]
        elif key == "analogoutcal":
            if len(value) > 1:
                c["analogoutcal"] = [int(value[1]), value[2], value[3]]
            reply[key] = [ch(key)] + c["analogoutcal"]
        elif key == "setoptoperiod":
            state["opto_period"] = int(value[0])
            reply[key] = value
        elif key == "opto":
            reply[key] = [opto(value[0])]
    return reply


def crc16(data):
    crc = 0xFFFF
    for byte in data:
        crc ^= byte << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021) if crc & 0x8000 else crc << 1
            crc &= 0xFFFF
    return bytes([crc >> 8, crc & 0xFF])


def inspect(line):
    words = line.split()
    with lock:
        if words[0] == "polarisation":
            return str(channels[int(words[1])]["pol"])
        if words[0] == "preamp":
            return str(channels[int(words[1])]["preamp"])
        if words[0] == "eeprom":
            return " ".join(str(v) for v in channels[int(words[1])]["eeprom"])
        if words[0] == "unplug":
            os.unlink(link)
        elif words[0] == "plug":
            os.symlink(os.ttyname(slave), link)
    return "ok"


master, slave, link = ptylink.open_linked_pty(inspect)
pending = b""
while True:
    data = ptylink.read_bytes(master)
    if not data:
        time.sleep(0.05)
        continue
    pending += data
    if b"\x5a\xa6" in pending:  # reset ping: the amplifier restarts and reports it in the next poll
        pending = pending.replace(b"\x5a\xa6", b"")
        state["reset"] = 1
    while b"\x03" in pending:
        message, pending = pending.split(b"\x03", 1)
        try:
            request = json.loads(message.decode("utf-8"))
        except ValueError:
            continue
        try:
            with lock:
                reply = json.dumps(answer(request), separators=(",", ":")).encode("ascii")
        except Exception as error:  # a request it can't follow gets no reply
            print("uniamp: %r: %s" % (error, message), file=sys.stderr)
            continue
        os.write(master, reply + b"\x03" + crc16(reply))
