#!/usr/bin/env bash
# Readies this Linux machine for the program: Mono with Windows Forms, and an X display (Xvfb :99).
# Safe to run again: it installs and starts only what is missing.
set -e
packages="mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb ca-certificates-mono openssl"
missing=""
for p in $packages; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

if ! pgrep -x Xvfb >/dev/null; then
    Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    sleep 2
fi
