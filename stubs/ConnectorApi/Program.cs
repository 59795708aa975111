// Stand-in of the connector API server and its SignalR hub (hubs/zirve), for running and testing the
// connector on this machine. It answers every route AlleNixApiClient calls from what it was given at
// start (--data portal JSON, --packages folder) and what it received since.
using NorraRen.SMM.Connector.Stubs.ConnectorApi;

ConnectorApiServer.Create(args).Run();
