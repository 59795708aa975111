/*
 * Response carrying pending actions, each an id with optional action and parameter strings; the
 * list starts empty.
 */
namespace NorraRen.SMM.Connector.Model;

public class ConnectorTelemetryResponseModel
{
    public List<ConnectorPendingActionModel> PendingActions { get; set; } = [];
}

public class ConnectorPendingActionModel
{
    public int Id { get; set; }

    public string? Action { get; set; }

    public string? Parameters { get; set; }
}
