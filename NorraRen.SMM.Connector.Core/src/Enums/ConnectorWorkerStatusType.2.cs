/*
 * Two install states for a worker, each tagged with a Description attribute holding its label.
 */
using System.ComponentModel;

namespace NorraRen.SMM.Connector.Core.Enums
{
    public enum ConnectorWorkerStatusType
    {
        [Description("Yükleme Bekliyor")]
        WaitingForInstallation,

        [Description("Yüklendi")]
        Installed
    }
}
