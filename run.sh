#!/usr/bin/env bash
# Builds, tests or starts the program under Mono with the stand-ins of stubs/:
#   ./run.sh start | ./run.sh test | ./run.sh build
set -eu
cd "$(dirname "$0")"
root=$PWD
out=$root/src/bin/Release/net48
tests=$root/tests/bin/Release/net48
web_port=${CCTV_WEB_PORT:-8765}
export PATH=$root/stubs/bin:$PATH CCTV_CAMERAS=${CCTV_CAMERAS:-$root/stubs/cameras} CCTV_STUB_LOG=${CCTV_STUB_LOG:-$root/stubs.log}
# No run may reach the machine's real shutdown.
[ "$(command -v shutdown)" = "$root/stubs/bin/shutdown" ] || { echo "stubs/bin/shutdown is missing" >&2; exit 1; }

build() {
    dotnet build -c Release -nologo -v q src/cctv7.csproj
    dotnet build -c Release -nologo -v q stubs/helper/helper.csproj
    mkdir -p stubs/web/programs
    for program in cctvviewer registset cctvautologin; do
        cp stubs/helper/bin/Release/net48/helper.exe stubs/web/programs/$program.exe
    done
    cc -shared -fPIC -o "$out/libuser32.so" stubs/user32.c
    # The launcher beside the exe makes MainModule.FileName the program's folder.
    cp --remove-destination /usr/bin/mono-sgen "$out/cctv7"
    # Every Windows machine has this key; Mono's registry gets it here.
    mkdir -p "/etc/mono/registry/LocalMachine/software/microsoft/windows nt/currentversion/winlogon"
}

web() {
    python3 stubs/web/server.py "$web_port" stubs/web/programs &
    trap "kill $! 2>/dev/null" EXIT
    sleep 1
}

gui() {
    export MONO_IOMAP=all LANG=ko_KR.UTF-8 http_proxy=http://127.0.0.1:$web_port/
    if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1600x900x24" "$@"; fi
}

case "${1:-start}" in
    build)
        build ;;
    start)
        build
        web
        cd "$out"
        gui ./cctv7 cctv7.exe ;;
    test)
        build
        dotnet build -c Release -nologo -v q tests/cctv7.Tests.csproj
        cp --remove-destination "$out/libuser32.so" "$out/cctv7" "$tests/"
        web
        cd "$tests"
        gui ./cctv7 "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" cctv7.Tests.dll -noshadow -parallel none "${@:2}" ;;
esac
