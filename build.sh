#!/bin/bash
# Installs what is missing (Debian's packages), builds everything into build/ and, with "test",
# runs the tests under Xvfb.
set -e
cd "$(dirname "$0")"

need=""
for p in mono-complete xvfb xauth xterm gcc libx11-dev; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

mkdir -p build
gcc -shared -fPIC -Wall -o build/libuser32.so stubs/user32/user32.c -lX11 -l:libgdiplus.so.0
gcc -shared -fPIC -Wall -o build/libshell32.so stubs/shell32/shell32.c -l:libgdiplus.so.0
gcc -shared -fPIC -Wall -o build/libole32.so stubs/ole32/ole32.c
for p in stubs/RegAsm src/RegisterQTAddressBar examples/BreadcrumbsExample tests; do
    dotnet build -c Release -nologo -v q "$p"
done
# The installer looks for RegAsm.exe in RuntimeEnvironment.GetRuntimeDirectory(), Mono's 4.5 folder.
install -m 644 build/RegAsm.exe /usr/lib/mono/4.5/RegAsm.exe

if [ "$1" = test ]; then
    export MONO_IOMAP=all
    xvfb-run -a -s "-screen 0 1024x768x24" mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" build/Tests.dll -parallel none -noshadow
fi
