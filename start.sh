#!/usr/bin/env bash
# Builds the program and the stand-ins, starts the stand-in dongles and the adapter's serial
# line, and starts the program under Mono (inside Xvfb when no DISPLAY is set).
set -e
cd "$(dirname "$0")"
dotnet build src/TSA/TSA.csproj -nologo -v quiet
BIN="$PWD/src/TSA/bin/Debug"
RUN="${TSA_RUN_DIR:-/tmp/tsa-run}"
mkdir -p "$RUN"

export MONO_IOMAP=all
export ALSA_CONFIG_PATH="$PWD/stubs/alsa-null.conf"
export TSA_DEVICES_FILE="$RUN/devices"
export TSA_TEST_SIGNAL="${TSA_TEST_SIGNAL:-1000000000,-30}"

# One TSA2012 on HID (its driver stand-in needs no device file) ...
printf '\\\\?\\hid#vid_0483&pid_5750#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}\tTS41812345678\t/dev/null\n' > "$TSA_DEVICES_FILE"
# ... one VSA2017 on a virtual COM port, which adds its own line ...
"$BIN/vsa2017dongle" > "$RUN/vsa2017dongle.log" 2>&1 &
PIDS=$!
# ... and a serial line for the TSA2012 adapter, whose port name goes into the adapter settings.
# Mono lists (and the program opens) only ports named /dev/ttyS*, /dev/ttyUSB* or /dev/ttyACM*.
ADAPTER="/dev/ttyUSB-tsa$(echo "$RUN" | tr / -)"
socat pty,raw,echo=0,link="$ADAPTER" pty,raw,echo=0,link="$RUN/adapter-device" 2>/dev/null &
PIDS="$PIDS $!"
trap 'kill $PIDS 2>/dev/null' EXIT
sleep 1
mkdir -p "$HOME/TSA/Adapter"
echo "$ADAPTER" > "$HOME/TSA/Adapter/settings.dat"

cd "$BIN"
RUN_MONO=(env LD_PRELOAD="$BIN/libserialshim.so" mono TSA.exe)
if [ -z "$DISPLAY" ]; then
    xvfb-run -a -s "-screen 0 1280x800x24" "${RUN_MONO[@]}"
else
    "${RUN_MONO[@]}"
fi
