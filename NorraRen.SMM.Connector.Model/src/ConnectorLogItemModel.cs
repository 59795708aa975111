/*
 * Data holder for one log entry: timestamp, optional level and message.
 */
namespace NorraRen.SMM.Connector.Model;

public class ConnectorLogItemModel
{
    public DateTime Date { get; set; }
    public string? Level { get; set; }
    public string? Message { get; set; }
}
