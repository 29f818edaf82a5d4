#!/usr/bin/env bash
# Installs the Debian packages that the build, the stand-ins, the program and the tests need (Mono, Xvfb,
# SQLite, pyftpdlib, xlwt, openssl), where they are missing. Called by start.sh and tests/run.sh.
set -euo pipefail
need=""
for p in mono-complete xvfb xauth ca-certificates-mono libsqlite3-0 python3-pyftpdlib python3-xlwt openssl; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
