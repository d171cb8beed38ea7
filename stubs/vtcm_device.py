#!/usr/bin/env python3
"""Stand-in for the VTCM CAN-bus sniffer device, which is hardware on a serial port.

It opens a pseudo-terminal and links its slave at a serial port name (--port) that the program
lists under Connection > Connect. It prints each command line it receives; answers PORT=x with
<PORT=x;, RESET with START;, and echoes every other command back with ';'. It starts in mode C0;
after MODE=C1 or MODE=C2 it sends that channel's frames from the frames file (one frame a line,
cycling) at --rate lines a second, and none in C0. Its lines end in "\\n".

Mono cannot open a pty as a serial port by itself: start the program with
LD_PRELOAD=stubs/libptyioctl.so (see stubs/ptyioctl.c).
"""
import argparse
import os
import pty
import select
import signal
import sys
import time
import tty


def main():
    ap = argparse.ArgumentParser(description="VTCM CAN sniffer device stand-in on a pseudo-terminal")
    ap.add_argument("frames", help="text file of frames, one a line, e.g. C1=0088A1B2C3D4E5F60718;")
    ap.add_argument("--port", default="/dev/ttyUSB0", help="name the port is linked at")
    ap.add_argument("--rate", type=float, default=20, help="frame lines a second")
    args = ap.parse_args()

    with open(args.frames) as f:
        frames = [line.strip() for line in f if line.strip()]
    master, slave = pty.openpty()
    tty.setraw(slave)  # no echo of what is sent, no line translation
    os.set_blocking(master, False)
    if os.path.lexists(args.port):
        os.remove(args.port)
    os.symlink(os.ttyname(slave), args.port)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))  # remove the link on kill too
    print("VTCM stand-in on %s (%s)" % (args.port, os.ttyname(slave)), flush=True)

    def send(line):
        try:
            os.write(master, (line + "\n").encode())
        except BlockingIOError:
            pass  # nobody reads the port: the line is lost, as on the wire

    channel = []  # the frames of the mode, none in C0
    pending = b""
    sent = 0
    due = time.monotonic()
    try:
        while True:
            ready, _, _ = select.select([master], [], [], 0.005)
            if ready:
                try:
                    pending += os.read(master, 4096)
                except OSError:
                    pass
                while b"\n" in pending:
                    line, pending = pending.split(b"\n", 1)
                    cmd = line.decode(errors="replace").strip().rstrip(";")
                    if not cmd:
                        continue
                    print(cmd, flush=True)
                    if cmd.startswith("PORT="):
                        send("<" + cmd + ";")
                    elif cmd == "RESET":
                        send("START;")
                    else:
                        if cmd.startswith("MODE="):
                            mode = cmd[5:]
                            channel = [fr for fr in frames if fr.startswith(mode + "=")] if mode in ("C1", "C2") else []
                        send(cmd + ";")
            now = time.monotonic()
            if not channel:
                due = now
            elif now >= due:
                send(channel[sent % len(channel)])
                sent += 1
                due += 1.0 / args.rate
                if due < now:
                    due = now
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.islink(args.port):
            os.remove(args.port)


if __name__ == "__main__":
    sys.exit(main())
