/*
 * Flat snapshot of connector state for telemetry: versions, pending counts, hub connection flag,
 * process resource figures and last error details.
 */
namespace NorraRen.SMM.Connector.Model;

public class ConnectorTelemetryModel
{
    public string? ConnectorId { get; set; }

    public string? WorkerVersion { get; set; }
    public string? ClientVersion { get; set; }

    public int PendingDocumentCount { get; set; }
    public int PendingLedgerDocumentCount { get; set; }
    public int PendingActionCount { get; set; }

    public bool HubConnected { get; set; }

    public int CpuCount { get; set; }
    public int WorkingSetMb { get; set; }
    public DateTime ProcessStartDate { get; set; }

    /// <summary>
    /// Nullable, unlike ProcessStartDate, so a missing error date can be represented.
    /// </summary>
    public DateTime? LastErrorDate { get; set; }
    public string? LastErrorMessage { get; set; }
}
