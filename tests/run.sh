#!/bin/bash
# Builds everything, starts an Xvfb display and the server stand-in, runs the tests, stops both.
cd "$(dirname "$0")/.."
./build.sh || exit 1
dotnet build tests -c Release -o out -nologo -v q -clp:ErrorsOnly || exit 1
cd out
export DISPLAY=:97 PATH="$PWD/../stubs:$PATH" MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all LC_SERVER_LOG="$PWD/test-server.log"
Xvfb :97 -screen 0 1280x900x24 >/dev/null 2>&1 & XVFB=$!
: > "$LC_SERVER_LOG"
(cd server && exec mono bin/Server.exe 18080 >> "$LC_SERVER_LOG" 2>&1) & SERVER=$!
for i in $(seq 100); do curl -s -o /dev/null http://127.0.0.1:18080/LearningCenter/ && break; sleep 0.2; done
rm -f results.xml
# The runner runs from out/ without its own AppDomain, so it loads the stand-ins there and no unload can hang it.
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/{xunit.console.exe*,xunit.runner.*.dll} .
mono xunit.console.exe LearningCenter.Tests.dll -noshadow -noappdomain -xml results.xml "$@"
RC=$?
[ -f results.xml ] && sed -n 's/.*<assembly [^>]*passed="\([0-9]*\)" failed="\([0-9]*\)".*/\1 passed, \2 failed/p' results.xml
kill $SERVER $XVFB
exit $RC
