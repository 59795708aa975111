/*
 * Data holder for an eligibility flag, a message, and an MSI's size and hash.
 */
namespace NorraRen.SMM.Connector.Model;

public class ConnectorMigrationInfoModel
{
    public bool Eligible { get; set; }
    public string? Message { get; set; }
    public long MsiSize { get; set; }
    public string? MsiSha256 { get; set; }
}
