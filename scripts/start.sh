#!/usr/bin/env bash
# Starts the program here: makes and trusts a certificate for the service's stand-in
# (stubs/MelletraServer), starts two instances of it (https://localhost:8443 from seed-a.json,
# https://localhost:8444 from seed-b.json; the first one also answers on 443 for the fixed
# .example hosts below), waits until they answer, then starts the add-in in ExcelHost.
# Usage: scripts/start.sh [--servers-only]
# SYLATRA_AUTH_METHOD=pingsso|saml2 starts the second instance (8444) with that sign-in method
# (single sign-on) in place of password.
set -euo pipefail
cd "$(dirname "$0")/.."
srv=stubs/MelletraServer
certs=${SYLATRA_CERTS:-/var/lib/sylatra-standin}   # outside the checkout, so every clone and user shares one CA
# fixed hosts a job calls: the version feed (SylaTra Constants.2.cs), user replication (SellaLor UsersManager),
# the Labs services (Melletra.DotNetCore.Connections LabsConnectionHelper)
hosts="app.example replication.example office-services.example"
mkdir -p "$certs"

# 1. A small CA (made once) and a server certificate for localhost and the fixed hosts (made again
#    when the hosts change).
san="DNS:localhost"; for h in $hosts; do san="$san,DNS:$h"; done
if [ ! -f "$certs/ca.pem" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=SylaTra stand-in CA" \
    -keyout "$certs/ca.key" -out "$certs/ca.pem" -addext "basicConstraints=critical,CA:TRUE" \
    -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
fi
if [ ! -f "$certs/server.pem" ] || [ "$(cat "$certs/server.san" 2>/dev/null)" != "$san" ]; then
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout "$certs/server.key" -out "$certs/server.csr" 2>/dev/null
  printf "subjectAltName=%s\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n" "$san" > "$certs/server.ext"
  openssl x509 -req -in "$certs/server.csr" -CA "$certs/ca.pem" -CAkey "$certs/ca.key" -CAcreateserial \
    -days 825 -extfile "$certs/server.ext" -out "$certs/server.pem" 2>/dev/null
  echo "$san" > "$certs/server.san"
fi

# 2. Trust the CA system-wide; the ca-certificates-mono hook hands it to Mono's store.
if ! cmp -s "$certs/ca.pem" /usr/local/share/ca-certificates/sylatra-standin-ca.crt; then
  cp "$certs/ca.pem" /usr/local/share/ca-certificates/sylatra-standin-ca.crt
  update-ca-certificates >/dev/null 2>&1
fi
for h in $hosts; do grep -qE "^127\.0\.0\.1\s+$h(\s|$)" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts; done

# 3. Build and start the two instances (an instance already answering is left as it is).
answers() {
  if command -v curl >/dev/null; then
    curl -s -o /dev/null -w '%{http_code}' "https://localhost:$1/api/identity/v1/authentication/method" 2>/dev/null | grep -q 200
  else (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; fi
}
dotnet build "$srv/MelletraServer.csproj" -nologo -v q 2>&1 | grep -E " error |rror\(s\)" | grep -v " 0 Error" || true
start() { # port seed [extra args]
  local port=$1 seed=$2; shift 2
  answers "$port" && return 0
  nohup dotnet "$srv/bin/Debug/net10.0/MelletraServer.dll" --port "$port" "$@" --seed "$srv/$seed" \
    --cert "$certs/server.pem" --key "$certs/server.key" > "/tmp/melletra-server-$port.log" 2>&1 &
  echo $! > "/tmp/melletra-server-$port.pid"
}
start 8443 seed-a.json --port 443
start 8444 seed-b.json ${SYLATRA_AUTH_METHOD:+--auth-method "$SYLATRA_AUTH_METHOD"}
for port in 8443 8444; do
  for _ in $(seq 60); do answers "$port" && break; sleep 1; done
  answers "$port" || { echo "stand-in on port $port did not start; see /tmp/melletra-server-$port.log"; exit 1; }
done
echo "stand-in instances: https://localhost:8443 (seed-a), https://localhost:8444 (seed-b)"

# 4. Check that Mono accepts the certificate.
if command -v csharp >/dev/null; then
  csharp -e 'new System.Net.WebClient().DownloadString("https://localhost:8443/api/identity/v1/authentication/method")' >/dev/null 2>&1 \
    || echo "warning: Mono does not accept the stand-in's certificate (run cert-sync /etc/ssl/certs/ca-certificates.crt)"
fi

[ "${1:-}" = "--servers-only" ] && exit 0

# 5. The program: build it, then ExcelHost loads the add-in under Xvfb (a CSV path may follow).
dotnet build SylaTra.sln -nologo -v q 2>&1 | grep -E " error " || true
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" mono stubs/ExcelHost/bin/Debug/net48/ExcelHost.exe "$@"
