/*
 * Notification request data; NotificationType defaults to Information, the enum's zero value.
 */
namespace NorraRen.SMM.Connector.Model;

public class ConnectorNotificationRequestModel
{
    public ConnectorNotificationType NotificationType { get; set; }
    public string? Message { get; set; }
    public string? Detail { get; set; }
}
