#!/usr/bin/env python3
"""Stand-in for the servo drive, a device these machines lack: it makes a pseudo-terminal, links its
slave end to PATH and answers the drive's serial command set there from the values it holds, until
it is stopped. Item n (0 to 110) starts at the value n; writes change what later reads return."""
import argparse
import os
import pty
import signal
import sys
import time
import tty

ACK, NAK = b"\x06", b"\x15"

parser = argparse.ArgumentParser(description=__doc__)
parser.add_argument("path", help="where to link the slave end, e.g. /tmp/ttyDRIVE")
parser.add_argument("--model", default="ElraNix BSL", help="model (S91)")
parser.add_argument("--version", default="0210",
                    help="firmware version (S99), 4 hex digits; before 0200 R9991 answers NAK")
parser.add_argument("--motor", default="MOTOR-01", help="motor type (Z90, Y90)")
parser.add_argument("--comment", default="STAND-IN", help="comment (R9991, R91)")
parser.add_argument("--id", type=int, default=0, help="the ID that Inn addresses")
parser.add_argument("--items", type=int, default=111, help="items at or above this count answer NAK")
parser.add_argument("--save-wait", type=float, default=0.5, help="seconds that Y99 and P9999,0 take")
parser.add_argument("--late", default="", help="a command answered only after 0.7 s, past the driver's wait")
args = parser.parse_args()
values = list(range(111))


def answer(cmd):
    """Returns ACK or NAK for a command that sets, the value text for one that asks."""
    head, _, arg = cmd.partition(",")
    kind, num = head[:1], head[1:]
    if cmd == args.late:
        time.sleep(0.7)
    if kind == "I":
        return ACK if int(num) == args.id else NAK
    if head in ("Y99", "P9999"):
        time.sleep(args.save_wait)
        return ACK
    if cmd == "S91":
        return args.model
    if cmd == "S99":
        return args.version
    if cmd == "Z90":
        return args.motor
    if head == "Y90":
        args.motor = arg
        return ACK
    if cmd == "R91" or cmd == "R9991" and int(args.version, 16) >= 0x200:
        return args.comment
    if kind in ("Z", "Y", "V", "W") and len(num) == 2 and int(num) <= (50 if kind in "ZY" else 59):
        n = int(num) + (0 if kind in "ZY" else 51)
        if n >= args.items:
            return NAK
        if kind in "ZV":
            return str(values[n])
        values[n] = int(arg)
        return ACK
    return NAK


master, slave = pty.openpty()
tty.setraw(slave)
if os.path.lexists(args.path):
    os.remove(args.path)
os.symlink(os.ttyname(slave), args.path)
signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
print("ready on " + args.path, flush=True)
buf = b""
try:
    while True:
        buf += os.read(master, 256)
        while b"\r" in buf:
            line, buf = buf.split(b"\r", 1)
            cmd = line.decode("shift_jis", "replace")
            try:
                reply = answer(cmd)
            except ValueError:
                reply = NAK
            if not isinstance(reply, bytes):
                reply = (cmd + "," + reply + "\r").encode("shift_jis")
            os.write(master, reply)
finally:
    os.remove(args.path)
