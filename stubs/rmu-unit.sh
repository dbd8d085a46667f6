#!/usr/bin/env bash
# Stand-in RMU unit on a serial line (not the product). Makes a pseudo-terminal pair with socat,
# links the program's end as COMn in the given folder (the folder the program runs in: Comm opens
# the port by that name), and plays the unit (stubs/RmuUnit) on the other end until stopped.
#
#   stubs/rmu-unit.sh usb|bt COMn [folder] [--serial N] [--name TEXT] [--rmc f] [--rml f] [--rmh f]
#
# A USB unit is listed by the System.Management stand-in as "RMU-1000 (COMn)"; a Bluetooth unit
# is known to the radio stand-in as "RMU Data <serial>" with an address made from COMn (or
# BT_ADDRESS), paired. The registry folder is RMU_PNP_DIR (default <temp>/rmu-pnp). The program
# opens the line only with the serial-driver stand-in preloaded:
# LD_PRELOAD=<repo>/stubs/RmuUnit/bin/Debug/net48/libptyserial.so (made by the build).
set -euo pipefail
[ $# -ge 2 ] || { grep -m1 '^#   stubs/rmu-unit.sh' "$0" >&2; exit 2; }
kind=$1 com=$2
shift 2
folder=.
if [ $# -gt 0 ] && [ "${1#--}" = "$1" ]; then folder=$1; shift; fi
case "$kind" in usb|bt) ;; *) echo "rmu-unit: usb or bt, not $kind" >&2; exit 2;; esac

here=$(cd "$(dirname "$0")" && pwd)
exe=$here/RmuUnit/bin/Debug/net48/RmuUnit.exe
[ -f "$exe" ] || dotnet build "$here/RmuUnit/RmuUnit.csproj" >/dev/null
folder=$(cd "$folder" && pwd)
run=$(mktemp -d)
socat_pid= unit_pid=

cleanup() {
  trap - EXIT INT TERM
  [ -n "$unit_pid" ] && kill "$unit_pid" 2>/dev/null || true
  [ -n "$socat_pid" ] && kill "$socat_pid" 2>/dev/null || true
  wait 2>/dev/null || true
  rm -f "${RMU_PNP_DIR:-${TMPDIR:-/tmp}/rmu-pnp}/$com.pnp"
  rm -rf "$run"
}
trap cleanup EXIT
trap 'exit 143' INT TERM

socat pty,link="$folder/$com",raw,echo=0 pty,link="$run/unit",raw,echo=0 &
socat_pid=$!
for _ in $(seq 100); do [ -e "$folder/$com" ] && [ -e "$run/unit" ] && break; sleep 0.05; done

bt=()
if [ "$kind" = bt ]; then
  bt=(--bt "${BT_ADDRESS:-$(printf '0080E1%06d' "${com//[!0-9]/}")}")
fi
env -u LD_PRELOAD mono "$exe" --line "$run/unit" --host "$folder/$com" --com "$com" "${bt[@]}" "$@" &
unit_pid=$!
wait "$unit_pid"
