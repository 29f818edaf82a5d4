#!/bin/bash
# Starts the stand-ins for the program's outside hosts (stubs/server.py): HTTP(S) proxy,
# chat helper API and FTP, all on 127.0.0.1. Nothing is forwarded to any other host.
# Once: makes the stand-in CA (stubs/.ca/) and installs it into the system and Mono stores.
# Idempotent: when the server already runs, it only checks the ports.
set -e
cd "$(dirname "$0")"
STUB_PORT=${STUB_PORT:-18888}; WX_PORT=${WX_PORT:-18889}; FTP_PORT=${FTP_PORT:-2121}
export STUB_PORT WX_PORT FTP_PORT
PY=/usr/bin/python3
mkdir -p .ca/hosts .run

# (a) stand-in CA
if [ ! -s .ca/ca.crt ] || [ ! -s .ca/ca.key ]; then
    cat > .ca/ca.cnf <<'CNF'
[req]
distinguished_name = dn
x509_extensions = v3_ca
prompt = no
[dn]
CN = Alike Stub CA (local stand-in, not a real CA)
[v3_ca]
basicConstraints = critical, CA:TRUE
keyUsage = critical, keyCertSign, cRLSign
subjectKeyIdentifier = hash
CNF
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -config .ca/ca.cnf \
        -keyout .ca/ca.key -out .ca/ca.crt 2>/dev/null
    rm -f .ca/hosts/*.crt
    echo "stand-in CA made: stubs/.ca/ca.crt"
fi
CA_DEST=/usr/local/share/ca-certificates/alike-stub-ca.crt
if ! cmp -s .ca/ca.crt "$CA_DEST" || [ -n "$STUB_CA_REINSTALL" ]; then
    if [ "$(id -u)" = 0 ]; then
        cp .ca/ca.crt "$CA_DEST"
        update-ca-certificates >/dev/null 2>&1 || echo "update-ca-certificates failed" >&2
        if command -v cert-sync >/dev/null; then
            cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || echo "cert-sync failed" >&2
        fi
        echo "stand-in CA installed: $CA_DEST"
    else
        echo "not root: install stubs/.ca/ca.crt as $CA_DEST and run update-ca-certificates" >&2
    fi
fi

port_up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
all_up() { port_up "$STUB_PORT" && port_up "$WX_PORT" && port_up "$FTP_PORT"; }

# (b) server
if [ -s .run/server.pid ] && kill -0 "$(cat .run/server.pid)" 2>/dev/null; then
    echo "stand-in server already running (pid $(cat .run/server.pid))"
else
    nohup "$PY" server.py >>.run/server.log 2>&1 </dev/null &
    echo $! > .run/server.pid
fi
for _ in $(seq 1 50); do
    if all_up; then
        echo "stand-ins up: proxy 127.0.0.1:$STUB_PORT, chat helper 127.0.0.1:$WX_PORT, ftp 127.0.0.1:$FTP_PORT"
        exit 0
    fi
    if ! kill -0 "$(cat .run/server.pid)" 2>/dev/null; then break; fi
    sleep 0.2
done
echo "stand-in server did not come up; see stubs/.run/server.log" >&2
tail -n 20 .run/server.log >&2
exit 1
