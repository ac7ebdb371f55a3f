#!/bin/bash
# Builds the launcher and runs it with mono as a user would, each case in a fresh game folder
# made from stubs/. Needs a display for the error box: run it under xvfb-run -a.
cd "$(dirname "$0")/.." || exit 1
t=$(mktemp -d)
dotnet build src -o "$t/build" -nologo -v q > "$t/build.log" || { cat "$t/build.log"; exit 1; }
export XDG_CONFIG_HOME=$t/config
cfg="$XDG_CONFIG_HOME/Macromedia/Flash Player/#Security/FlashPlayerTrust/magic_reload.cfg"
pass=0 fail=0

check() {
    if "${@:2}"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1" >&2; fi
}

game() {
    mkdir "$t/$1" && cp -r "$t/build/." stubs/. "$t/$1"
}

# Runs the launcher in game folder $1 and checks that its error box opens, then ends it.
expect_error() {
    mono "$t/$1/MagicReloadLauncher.exe" > "$t/out" & local pid=$!
    check "$1: error box" timeout 30 xdotool search --sync --name "Magic Reload" > /dev/null
    kill $pid; wait $pid
}

for g in first second; do
    game $g
    out=$(timeout 60 mono "$t/$g/MagicReloadLauncher.exe")
    check "launch $g: player started" [ "$out" = "$(printf 'cwd: %s\nswf: %s' "$t/$g" "$t/$g/MagicStandalone.swf")" ]
    # Encoding.Default under Mono writes a UTF-8 byte-order mark first.
    check "launch $g: trust file" cmp <(tail -c +4 "$cfg") <(echo "$t/$g")
done

for missing in MagicStandalone.swf runtime/flashplayer_11_sa.exe; do
    g=no-${missing##*/}
    rm -rf "$XDG_CONFIG_HOME"
    game $g && rm "$t/$g/$missing"
    expect_error $g
    check "$g: no trust file" [ ! -e "$cfg" ]
    check "$g: player not started" [ ! -s "$t/out" ]
done

game no-run-bit && chmod -x "$t/no-run-bit/runtime/flashplayer_11_sa.exe"
expect_error no-run-bit

rm -rf "$t"
echo "$pass passed, $fail failed"
[ $fail = 0 ]
