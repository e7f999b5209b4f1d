#!/usr/bin/env bash
# Starts the built MSCOMM32.exe under Mono as a user would, in a fresh HOME and TMPDIR,
# and answers its boxes with xdotool. Run from the project's root on a display.
EXE=src/bin/Release/net48/MSCOMM32.exe SET='.mono/registry/CurrentUser/software/vb and vba program settings/starlogv4/settings'
pass=0 fail=0
# run TMP [key]: starts the program with TMPDIR=$T/TMP, with the STARLOGV4 Settings key when asked
run() { T=$(mktemp -d); mkdir -p "$T/tmp"; [ -n "$2" ] && mkdir -p "$T/$SET"; HOME=$T TMPDIR=$T/$1 mono "$EXE" 2>/dev/null & P=$!; }
# press KEYS: sends KEYS to the box that shows and waits until it is gone
press() {
  for i in $(seq 50); do W=$(xdotool search --name 'MSCOMM32.OCX Update' 2>/dev/null | head -1); [ -n "$W" ] && break; sleep .2; done
  [ -n "$W" ] && xdotool key --window "$W" "$@" 2>/dev/null || return 1
  for i in $(seq 50); do xdotool search --name 'MSCOMM32.OCX Update' 2>/dev/null | grep -qx "$W" || return 0; sleep .2; done
}
ended() { for i in $(seq 50); do kill -0 $P 2>/dev/null || { wait $P; return; }; sleep .2; done; kill $P; return 1; }
ok() { if eval "$2"; then pass=$((pass+1)); echo "ok - $1"; else fail=$((fail+1)); echo "FAIL - $1"; fi; }

run tmp key; press Tab Return
ok 'decline: ends, nothing written, no value set' 'ended && [ -z "$(ls -A $T/tmp)" ] && [ ! -e "$T/$SET/values.xml" ]'
run tmp key; press Return; press Return
ok 'setting: MAX_COMM_PORT is "64"' 'ended && tr "\n" " " < "$T/$SET/values.xml" | grep -q "name=\"MAX_COMM_PORT\" type=\"string\">64<"'
run tmp; press Return; press Return
ok 'install: OCX and 64-bit script written' 'ended && cmp -s stubs/MSCOMM32.OCX $T/tmp/MSCOMM32.OCX && cmp -s src/x64.cmd $T/tmp/MSCOMM32.cmd'
ok 'setting: absent Settings key is not created' '[ ! -e "$T/$SET" ]'
run missing; press Return
ok 'error: box shows, program ends, nothing written' 'press Return && ended && [ ! -e $T/missing ]'
echo "$pass passed, $fail failed"; [ $fail = 0 ]
