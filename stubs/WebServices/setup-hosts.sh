#!/usr/bin/env bash
# Points the project's SOAP proxies at the web-services stand-in (this folder) without changing the
# URLs in their code. Run as root; running it again changes nothing more.
#  1. /etc/hosts: www.connectorhub.example, connector-services.example and www.retail.example
#     -> 127.0.0.1 (one line each, marked with the comment below).
#  2. certs/ beside this script (not committed): a test CA (its name made unique, so Mono's store,
#     which files CAs by name, takes a new one) and a server certificate for those
#     names (made with openssl; kept while still valid for a day).
#  3. Mono's machine trust stores (cert-sync): the system CAs plus the test CA, so Mono's SOAP client
#     accepts https://www.connectorhub.example.
# Then start the stand-in as root (ports 80 and 443), e.g.
#   dotnet stubs/WebServices/bin/WebServicesStandIn.dll --version 1.0.0.0 --log <calls.log> \
#     --orders <orders.json> --cert stubs/WebServices/certs/server.crt --key stubs/WebServices/certs/server.key
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)"
certs="$dir/certs"
names="www.connectorhub.example connector-services.example www.retail.example"
mark="# web-services stand-in (stubs/WebServices)"

[ "$(id -u)" -eq 0 ] || { echo "run as root (it edits /etc/hosts and Mono's machine store)" >&2; exit 1; }

for h in $names; do
  if ! awk -v h="$h" '$1 == "127.0.0.1" { for (i = 2; i <= NF && $i !~ /^#/; i++) if ($i == h) f = 1 }
                      END { exit !f }' /etc/hosts; then
    echo "127.0.0.1 $h $mark" >> /etc/hosts
    echo "hosts: $h -> 127.0.0.1"
  fi
done

mkdir -p "$certs"
if ! { [ -s "$certs/server.crt" ] && [ -s "$certs/server.key" ] && [ -s "$certs/ca.crt" ] &&
       openssl verify -CAfile "$certs/ca.crt" "$certs/server.crt" >/dev/null 2>&1 &&
       openssl x509 -in "$certs/server.crt" -noout -checkend 86400 >/dev/null; }; then
  (
    cd "$certs" && umask 077
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -keyout ca.key -out ca.crt \
      -subj "/CN=Web services stand-in test CA $(date +%s%N)" \
      -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -sha256 -keyout server.key -out server.csr \
      -subj "/CN=www.connectorhub.example" 2>/dev/null
    printf '%s\n' "basicConstraints=CA:FALSE" "keyUsage=critical,digitalSignature,keyEncipherment" \
      "extendedKeyUsage=serverAuth" "subjectAltName=$(printf 'DNS:%s,' $names | sed 's/,$//')" > server.ext
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -sha256 -days 825 \
      -extfile server.ext -out server.crt 2>/dev/null
    rm -f server.csr server.ext ca.srl
    chmod 644 ca.crt server.crt
  )
  echo "certs: new test CA and server certificate in $certs"
fi

# Mono's trust stores: cert-sync makes them hold exactly the certificates of the bundle it is given
# (it also drops the ones missing from it), so it gets the system bundle plus the test CA. (The
# ca-certificates hook syncs the system bundle alone and so drops the test CA: run this again after
# it.) A sync that changes nothing is quick.
bundle=$(mktemp)
trap 'rm -f "$bundle"' EXIT
[ -f /etc/ssl/certs/ca-certificates.crt ] && cat /etc/ssl/certs/ca-certificates.crt > "$bundle"
cat "$certs/ca.crt" >> "$bundle"
cert-sync --quiet "$bundle"
echo "mono: test CA trusted ($(openssl x509 -in "$certs/ca.crt" -noout -subject))"
