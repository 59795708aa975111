#!/usr/bin/env bash
# Starts the stand-in connector API server with the connector and updater packages (the client and updater
# stand-ins), then the setup program under Xvfb, pointed at that server through its exe.config (run as root).
set -euo pipefail
cd "$(dirname "$0")/.."
URL=${URL:-http://127.0.0.1:5080/}
PACKAGES=${PACKAGES:-/tmp/connector-packages}
SETUP=${SETUP:-/tmp/connector-setup}
for project in stubs/ConnectorApi stubs/ClientApp stubs/UpdaterApp NorraRen.SMM.Connector.Apps.SetupApp; do dotnet build -v q -nologo "$project" > /dev/null; done
rm -rf "$PACKAGES" "$SETUP" && mkdir -p "$PACKAGES/connector" "$PACKAGES/updater" "$SETUP"
cp stubs/ClientApp/bin/Debug/net48/* "$PACKAGES/connector/"
cp stubs/UpdaterApp/bin/Debug/net48/* "$PACKAGES/updater/"
cp -r NorraRen.SMM.Connector.Apps.SetupApp/bin/Debug/net48/. "$SETUP/"
sed -i "s#https://api.connector.example/#$URL#; s#https://download.connector.example/#$URL#" "$SETUP/NorraRen.SMM.Connector.Apps.SetupApp.exe.config"
dotnet stubs/ConnectorApi/bin/Debug/net10.0/ConnectorApi.dll --urls "${URL%/}" --data stubs/ConnectorApi/portal.json --packages "$PACKAGES" > /tmp/connector-api.log 2>&1 &
trap 'kill $!' EXIT
until curl -s -o /dev/null "${URL}portal/state"; do sleep 0.5; done
MONO_IOMAP=all xvfb-run -a -s "-screen 0 1024x768x24" mono "$SETUP/NorraRen.SMM.Connector.Apps.SetupApp.exe"
