#!/bin/bash
# Stops the stand-in server started by stubs/start.sh (by its pid file only).
cd "$(dirname "$0")"
if [ -s .run/server.pid ]; then
    pid=$(cat .run/server.pid)
    if kill -0 "$pid" 2>/dev/null; then
        kill "$pid"
        for _ in $(seq 1 25); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
        kill -0 "$pid" 2>/dev/null && kill -9 "$pid"
        echo "stand-in server stopped (pid $pid)"
    else
        echo "stand-in server was not running"
    fi
    rm -f .run/server.pid
else
    echo "stand-in server was not running"
fi
