#!/usr/bin/env bash
# Starts the program as the README says, beside a stand-in USB unit on COM5 holding the sample
# unit files; the unit stops when the program ends.
set -u
top=$(cd "$(dirname "$0")" && pwd)
cd "$top/003_ARMCustGUI/bin/Debug/net48"
data="$top/tests/ARM.Tests/Data/500104217_20261203_141500"
"$top/stubs/rmu-unit.sh" usb COM5 . --rmc "$data.rmc" --rml "$data.rml" --rmh "$data.rmh" &
unit=$!
PATH="$top/stubs/explorer:$PATH" LD_PRELOAD="$top/stubs/RmuUnit/bin/Debug/net48/libptyserial.so" \
	MONO_IOMAP=all mono ARMCustGUI.exe
kill "$unit" 2>/dev/null
wait "$unit" 2>/dev/null
