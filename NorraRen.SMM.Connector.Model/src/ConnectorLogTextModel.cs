/*
 * Data holder pairing a file name with optional text content.
 */
namespace NorraRen.SMM.Connector.Model;

public class ConnectorLogTextModel
{
    public string FileName { get; set; }
    public string? Text { get; set; }
}
