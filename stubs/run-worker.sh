#!/usr/bin/env bash
# Starts the stand-in connector API server, writes the worker's row through the client stand-in and runs
# the connector worker from /İşteÇözüm/Workers/<ServiceId>/ by its own executable (run as root).
set -euo pipefail
cd "$(dirname "$0")/.."
URL=${URL:-http://127.0.0.1:5080/}
SERVICE_ID=${SERVICE_ID:-demo-worker}
PACKAGES=${PACKAGES:-/tmp/connector-packages}
for project in stubs/ConnectorApi stubs/WorkerRegistration NorraRen.SMM.Connector.Apps.WorkerApp; do dotnet build -v q -nologo "$project" > /dev/null; done
mkdir -p "$PACKAGES" /İşteÇözüm/Config
dotnet stubs/ConnectorApi/bin/Debug/net10.0/ConnectorApi.dll --urls "${URL%/}" --data stubs/ConnectorApi/portal.json --packages "$PACKAGES" > /tmp/connector-api.log 2>&1 &
trap 'kill $!' EXIT
until curl -s -o /dev/null "${URL}portal/state"; do sleep 0.5; done
[ -f /İşteÇözüm/Config/accounting.json ] || cp stubs/AccountingApp/accounting.json /İşteÇözüm/Config/accounting.json
dotnet stubs/WorkerRegistration/bin/Debug/net10.0/WorkerRegistration.dll "$URL" demo demo123 "$SERVICE_ID"
mkdir -p "/İşteÇözüm/Workers/$SERVICE_ID"
cp -r NorraRen.SMM.Connector.Apps.WorkerApp/bin/Debug/net10.0/. "/İşteÇözüm/Workers/$SERVICE_ID/"
"/İşteÇözüm/Workers/$SERVICE_ID/NorraRen.SMM.Connector.Apps.WorkerApp"
