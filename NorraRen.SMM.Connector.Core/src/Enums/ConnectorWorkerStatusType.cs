/*
 * Install state of a worker, with Turkish display descriptions.
 */
using System.ComponentModel;

namespace NorraRen.SMM.Connector.Core.Enums;

public enum ConnectorWorkerStatusType
{
    [Description("Yükleme Bekliyor")]
    WaitingForInstallation,
    [Description("Yüklendi")]
    Installed,
}
