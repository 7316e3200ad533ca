#!/usr/bin/env python3
"""Stand-in for a microphone: an ALSA capture device "mic" (also the default device) fed with a tone.

Writes DIR/asound.conf (use ALSA_CONFIG_PATH=/usr/share/alsa/alsa.conf:DIR/asound.conf) and feeds
the FIFO DIR/mic.fifo with S16_LE mono 44100 Hz at real-time pace. The tone is read from the file
DIR/tone ("<frequency Hz> <amplitude 0..1>") before every chunk, so it can change while running. A
chunk is the 1024 frames the program reads at a time, written at once, so that no read gets only a
part. The FIFO holds 8 KiB (93 ms) of sound at most and is opened again whenever the reader goes
away.
"""
import fcntl, math, os, struct, sys, time

RATE, CHUNK = 44100, 1024
CONF = """pcm.mic {
  type file
  slave.pcm { type multi; slaves.a { pcm { type null } channels 1 } bindings.0 { slave a; channel 0 } }
  file "/dev/null"
  infile "%s"
  format "raw"
}
pcm.!default "mic"
"""


def tone(path):
    try:
        freq, amp = open(path).read().split()[:2]
        return float(freq), float(amp)
    except (OSError, ValueError):
        return 1000.0, 0.0


def main():
    d = os.path.abspath(sys.argv[1])
    fifo, control = os.path.join(d, "mic.fifo"), os.path.join(d, "tone")
    if not os.path.exists(fifo):
        os.mkfifo(fifo)
    with open(os.path.join(d, "asound.conf"), "w") as f:
        f.write(CONF % fifo)
    n = 0
    while True:
        try:
            with open(fifo, "wb", buffering=0) as out:
                fcntl.fcntl(out, fcntl.F_SETPIPE_SZ, 8192)
                start, sent = time.monotonic(), 0
                while True:
                    freq, amp = tone(control)
                    frames = [int(32767 * amp * math.sin(2 * math.pi * freq * (n + i) / RATE)) for i in range(CHUNK)]
                    out.write(struct.pack("<%dh" % CHUNK, *frames))
                    n, sent = n + CHUNK, sent + CHUNK
                    ahead = sent / RATE - (time.monotonic() - start)
                    if ahead > 0:
                        time.sleep(ahead)
        except BrokenPipeError:
            pass

if __name__ == "__main__":
    main()
