#!/usr/bin/env python3
"""Stand-in for the DalbeTor vibration device (hardware).

Answers 'A' with "DalbeTor"; takes speed bytes 97..111 (speed 1..15) and 112 (speed 0); after
0xAA/0xAB/0xAC (slot 1/2/3) takes the header byte and the segment bytes up to a 0 byte. Every
event is written as one line to the log. Reached as a serial port (a pty, linked at each --link) and,
with --tcp PORT, on 127.0.0.1:PORT for the Bluetooth stand-in.
"""
import argparse, os, selectors, socket, sys, tty

SLOTS = {0xAA: 1, 0xAB: 2, 0xAC: 3}


class Device:
    def __init__(self, name, send, log):
        self.name, self.send, self.log = name, send, log
        self.slot = None      # slot being written, or None
        self.header = False   # header byte still to come

    def event(self, text):
        self.log.write(self.name + ": " + text + "\n")
        self.log.flush()

    def feed(self, data):
        for b in data:
            if self.slot is not None:
                if self.header:
                    self.header = False
                    self.event("header 0x%02x" % b)
                elif b == 0:
                    self.event("end of slot %d" % self.slot)
                    self.slot = None
                else:
                    self.event("segment 0x%02x" % b)
            elif b == ord('A'):
                self.event("ident")
                self.send(b"DalbeTor")
            elif 97 <= b <= 111:
                self.event("speed %d" % (b - 96))
            elif b == 112:
                self.event("speed 0")
            elif b in SLOTS:
                self.slot, self.header = SLOTS[b], True
                self.event("slot %d" % self.slot)
            else:
                self.event("other 0x%02x" % b)


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--link", action="append", required=True, help="path of a symlink to the pty")
    ap.add_argument("--tcp", type=int, help="loopback TCP port")
    ap.add_argument("--log", required=True)
    a = ap.parse_args()
    log = open(a.log, "a")
    sel = selectors.DefaultSelector()

    master, slave = os.openpty()
    tty.setraw(slave)  # keeps the pty open and raw while no program has it open
    for link in a.link:
        os.makedirs(os.path.dirname(os.path.abspath(link)), exist_ok=True)
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(slave), link)
    serial = Device("serial", lambda d: os.write(master, d), log)
    sel.register(master, selectors.EVENT_READ, lambda: serial.feed(os.read(master, 256)))

    if a.tcp:
        server = socket.create_server(("127.0.0.1", a.tcp))

        def accept():
            conn, _ = server.accept()
            dev = Device("tcp", conn.sendall, log)

            def read():
                data = conn.recv(256)
                if data:
                    dev.feed(data)
                else:
                    sel.unregister(conn)
                    conn.close()
            sel.register(conn, selectors.EVENT_READ, read)
        sel.register(server, selectors.EVENT_READ, accept)

    print("DalbeTor stand-in on", os.ttyname(slave), "as", *a.link, file=sys.stderr, flush=True)
    while True:
        for key, _ in sel.select():
            key.data()


if __name__ == "__main__":
    main()
