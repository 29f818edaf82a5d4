#!/bin/bash
# Starts the program here: the Debian packages it misses (install.sh), the stand-ins (stubs/start.sh),
# a build when the sources are newer than the exe, then Alike.exe
# under Mono with every HTTP(S) request sent to the stand-in proxy.
# Display: $DISPLAY when set, otherwise a virtual one (xvfb-run -a).
# Ports: STUB_PORT (proxy, 18888), WX_PORT (chat helper, 18889), FTP_PORT (2121).
set -e
cd "$(dirname "$0")"
STUB_PORT=${STUB_PORT:-18888}; WX_PORT=${WX_PORT:-18889}; FTP_PORT=${FTP_PORT:-2121}
export STUB_PORT WX_PORT FTP_PORT

bash install.sh
bash stubs/start.sh

CONF=${CONF:-Release}
OUT=src/bin/$CONF/net48
if [ ! -f "$OUT/Alike.exe" ] || [ -n "$(find src stubs/TopSdk -newer "$OUT/Alike.exe" \( -name '*.cs' -o -name '*.csproj' -o -name '*.config' \) -not -path '*/obj/*' -not -path '*/bin/*' | head -1)" ]; then
    dotnet build src -c "$CONF"
fi

# chat helper and FTP addresses of this run
sed -i -e "s#\(key=\"wxHelperUrl\" value=\"\)[^\"]*#\1http://127.0.0.1:$WX_PORT/#" \
       -e "s#\(key=\"ftpHost\" value=\"\)[^\"]*#\1127.0.0.1:$FTP_PORT#" "$OUT/Alike.exe.config"

export MONO_IOMAP=all
export http_proxy=http://127.0.0.1:$STUB_PORT/ https_proxy=http://127.0.0.1:$STUB_PORT/
export no_proxy=127.0.0.1,localhost
if [ -n "$DISPLAY" ]; then
    exec mono "$OUT/Alike.exe" "$@"
else
    exec xvfb-run -a mono "$OUT/Alike.exe" "$@"
fi
