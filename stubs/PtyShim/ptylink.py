# Stand-in support for the serial device stand-ins: opens a pseudo-terminal, links it as the first free
# /dev/ttyUSB<n> (so that the drivers' own port scans find it), prints that path on the first line of
# stdout, and removes the link when the stand-in ends or its stdin is closed by whoever started it.
# Each line on stdin is handed to the stand-in's inspect(line), whose answer (its state, for a test to
# check) is written back as one line.
import glob, os, pty, signal, sys, threading, tty


def open_linked_pty(inspect=None):
    master, slave = pty.openpty()
    tty.setraw(master)
    tty.setraw(slave)
    target = os.ttyname(slave)
    for link in glob.glob("/dev/ttyUSB*"):
        if os.path.islink(link) and (not os.path.exists(link) or os.readlink(link) == target):
            os.unlink(link)  # left behind by a stand-in that was killed (its pty may be this one now)
    n = 0
    while True:
        link = "/dev/ttyUSB%d" % n
        try:
            os.symlink(target, link)
            break
        except FileExistsError:
            n += 1

    def remove_link(*_):
        if os.path.islink(link):
            os.unlink(link)
        os._exit(0)

    signal.signal(signal.SIGTERM, remove_link)

    def watch_stdin():
        try:
            for line in sys.stdin:
                answer = inspect(line.strip()) if inspect else ""
                print(answer, flush=True)
        finally:
            remove_link()

    threading.Thread(target=watch_stdin, daemon=True).start()
    print(link, flush=True)
    return master, slave, link


def read_bytes(master):
    """Reads what the driver wrote; returns b'' only while nobody has the port open."""
    try:
        return os.read(master, 4096)
    except OSError:
        return b""
