#!/usr/bin/env bash
# Starts the stand-ins (DalbeTor device on a pty and on loopback TCP, microphone, and Xvfb when no
# DISPLAY is set), runs the given command with their settings in the environment, then stops them.
#   DALBETOR_PORTS  folder holding the link ttyDalbeTor to the device's pty
#   DALBETOR_LOG    the device's log, one line an event
#   DALBETOR_TCP    the device's loopback TCP port
#   DALBETOR_DEV    (optional) one more link to the pty, e.g. /dev/ttyUSB0 for the program's port list
#   BLUETOOTH_DEVICES  the emulated Bluetooth devices (classic and LE) on that TCP port
#   MIC_DIR         the microphone's folder; write "<Hz> <amplitude 0..1>" to $MIC_DIR/tone
set -u
here=$(cd "$(dirname "$0")" && pwd)
export STANDINS=${STANDINS:-$(mktemp -d /tmp/standins.XXXX)}
export DALBETOR_PORTS=$STANDINS/ports DALBETOR_LOG=$STANDINS/device.log DALBETOR_TCP=${DALBETOR_TCP:-17001}
export MIC_DIR=$STANDINS/mic
export BLUETOOTH_DEVICES=${BLUETOOTH_DEVICES:-"Bluetooth#dalbetor-classic,DalbeTor Classic,127.0.0.1:$DALBETOR_TCP;BluetoothLE#dalbetor-le,DalbeTor LE,127.0.0.1:$DALBETOR_TCP"}
mkdir -p "$MIC_DIR"
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
gcc -shared -fPIC -o "$STANDINS/ptyioctl.so" "$here/pty/ptyioctl.c" -ldl || exit 1
python3 "$here/dalbetor/device.py" --link "$DALBETOR_PORTS/ttyDalbeTor" ${DALBETOR_DEV:+--link "$DALBETOR_DEV"} --tcp "$DALBETOR_TCP" --log "$DALBETOR_LOG" & pids+=($!)
python3 "$here/mic/tone.py" "$MIC_DIR" & pids+=($!)
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :97 -noreset -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 & pids+=($!)
    export DISPLAY=:97
fi
for i in $(seq 50); do [ -e "$MIC_DIR/asound.conf" ] && [ -e "$DALBETOR_PORTS/ttyDalbeTor" ] && [ -e "/tmp/.X11-unix/X${DISPLAY#*:}" ] && break; sleep 0.1; done
export ALSA_CONFIG_PATH=/usr/share/alsa/alsa.conf:$MIC_DIR/asound.conf
export LD_PRELOAD=$STANDINS/ptyioctl.so${LD_PRELOAD:+:$LD_PRELOAD}
"$@"
