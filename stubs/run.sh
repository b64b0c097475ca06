#!/usr/bin/env bash
# Starts the program with the device stand-in on a serial line made of a socat pseudo-terminal
# pair: bash stubs/run.sh [--unit X] [--radio Y] (the options go to the stand-in). Builds what is
# missing; stops the stand-in and the line when the program exits. Runs in the current folder,
# so a PDLHPB.txt there is seen. Linking the port under /dev needs root.
set -e
repo="$(cd "$(dirname "$0")/.." && pwd)"
exe="$repo/src/bin/Debug/net48/ConfRadio.exe"
device="$repo/stubs/Device/bin/Debug/net48/Device.exe"
shim="$repo/stubs/ptyshim/ptyshim.so"

if [ ! -f "$exe" ] || [ ! -f "$device" ]; then dotnet build "$repo/ConfRadio.slnx"; fi
[ -f "$shim" ] || gcc -shared -fPIC -o "$shim" "$repo/stubs/ptyshim/ptyshim.c" -ldl

# The program's end gets a name that Mono's SerialPort.GetPortNames lists: the first free
# /dev/ttyUSB<n> from 9 on.
n=9
while [ -e "/dev/ttyUSB$n" ] || [ -L "/dev/ttyUSB$n" ]; do n=$((n + 1)); done
port="/dev/ttyUSB$n"
end="${TMPDIR:-/tmp}/confradio-device.$$"

socat "pty,link=$port,raw,echo=0" "pty,link=$end,raw,echo=0" &
socat_pid=$!
trap 'kill $device_pid $socat_pid 2>/dev/null || true' EXIT
for i in $(seq 50); do [ -e "$port" ] && [ -e "$end" ] && break; sleep 0.1; done
[ -e "$port" ] || { echo "socat could not link $port" >&2; exit 1; }

mono "$device" "$end" "$@" &
device_pid=$!

echo "On the Connection page pick the port $port"
run=()
[ -n "$DISPLAY" ] || run=(xvfb-run -a)
"${run[@]}" env LD_PRELOAD="$shim" mono "$exe"
