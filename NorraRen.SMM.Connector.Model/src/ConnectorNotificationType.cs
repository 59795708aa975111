/*
 * Three notification severities; Information is the zero value and so the default.
 */
namespace NorraRen.SMM.Connector.Model;

public enum ConnectorNotificationType
{
    Information,
    Warning,
    Error
}
