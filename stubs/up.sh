#!/usr/bin/env bash
# Readies this Linux machine for the program: Mono with Windows Forms, an X display (Xvfb :99), and
# the Data Portal stand-in (stubs/DataPortal) on https://demo.dataportal.example through a test
# certificate trusted system-wide, made once per machine in /var/lib/dataportal-stand-in. Safe to
# run again: it installs and starts only what is missing.
set -e
packages="mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb ca-certificates-mono openssl curl"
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

cd "$(dirname "$0")"
certs=/var/lib/dataportal-stand-in
if [ ! -f $certs/server.crt ]; then
    mkdir -p $certs
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Data Portal stand-in test CA" \
        -keyout $certs/ca.key -out $certs/ca.crt
    openssl req -newkey rsa:2048 -nodes -subj "/CN=*.dataportal.example" \
        -keyout $certs/server.key -out $certs/server.csr
    printf 'subjectAltName=DNS:*.dataportal.example,DNS:dataportal.example\n' > $certs/san.ext
    openssl x509 -req -in $certs/server.csr -CA $certs/ca.crt -CAkey $certs/ca.key -CAcreateserial \
        -days 3650 -extfile $certs/san.ext -out $certs/server.crt
fi
if ! cmp -s $certs/ca.crt /usr/local/share/ca-certificates/dataportal-stand-in-ca.crt; then
    cp $certs/ca.crt /usr/local/share/ca-certificates/dataportal-stand-in-ca.crt
    update-ca-certificates
fi
grep -q " demo.dataportal.example" /etc/hosts || echo "127.0.0.1 demo.dataportal.example" >> /etc/hosts

answers() { curl -s -o /dev/null --max-time 2 https://demo.dataportal.example/Modules/; }
if ! answers; then
    dotnet build DataPortal -o DataPortal/bin/stand-in
    Kestrel__Certificates__Default__Path=$certs/server.crt \
    Kestrel__Certificates__Default__KeyPath=$certs/server.key \
        setsid nohup dotnet DataPortal/bin/stand-in/DataPortal.dll --urls https://127.0.0.1:443 \
        --contentRoot $PWD/DataPortal/bin/stand-in \
        > $certs/stand-in.log 2>&1 < /dev/null &
    for i in $(seq 60); do answers && break; sleep 1; done
    answers
fi
