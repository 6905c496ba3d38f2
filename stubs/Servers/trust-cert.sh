#!/usr/bin/env bash
# Makes (once) the certificate for 127.0.0.1 that the server stand-ins serve https with, and adds it to the
# machine's trusted certificates, so the app's own certificate checks pass against them. Needs root.
set -euo pipefail
crt=${STUB_CERT:-/usr/local/share/ca-certificates/stub-servers-127.0.0.1.crt}
key=${STUB_CERT_KEY:-/etc/ssl/private/stub-servers-127.0.0.1.key}
if [ ! -f "$crt" ] || [ ! -f "$key" ]; then
  mkdir -p "$(dirname "$crt")" "$(dirname "$key")"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
    -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" -keyout "$key" -out "$crt" 2>/dev/null
  update-ca-certificates >/dev/null
fi
