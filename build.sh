#!/bin/bash
# Builds the program and every stand-in into out/ (the server stand-in into out/server/).
set -e
cd "$(dirname "$0")"
OUT="$PWD/out"
mkdir -p "$OUT/server/bin"
for p in src stubs/System.Deployment stubs/System.Management stubs/mono-webkit; do
  dotnet build "$p" -c Release -o "$OUT" -nologo -v q -clp:ErrorsOnly
done
dotnet build stubs/TestClient -c Release -o "$OUT/TestClient" -nologo -v q -clp:ErrorsOnly
dotnet build stubs/server -c Release -o "$OUT/server/bin" -nologo -v q -clp:ErrorsOnly
[ -f "$OUT/jint.dll" ] && mv "$OUT/jint.dll" "$OUT/Jint.dll"
cp stubs/server/CommonService.asmx stubs/server/Web.config stubs/server/data.xml "$OUT/server/"
gcc -shared -fPIC -o "$OUT/libUser32.so" stubs/User32/User32.c -lX11
