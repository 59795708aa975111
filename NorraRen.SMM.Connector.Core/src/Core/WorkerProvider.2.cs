/*
 * Finds the worker record whose ServiceId equals the name of the folder that holds the running
 * executable, and caches it on this instance. When nothing matches, the call returns null, which
 * is not cached, so the next call queries again.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using System.Diagnostics;

namespace NorraRen.SMM.Connector.Core.Core;

public class WorkerProvider
{
    public WorkerProvider() { }
    private ConnectorWorker? ConnectorWorker { get; set; }
    public ConnectorWorker GetCurrentWorker()
    {
        if (ConnectorWorker != null)
        {
            return ConnectorWorker;
        }
        var exeFile = Process.GetCurrentProcess().MainModule.FileName; // Get the current process information
        var lastFolderName = Path.GetFileName(Path.GetDirectoryName(exeFile));
        var connectorWorker = DbContextFactory.Create().ConnectorWorker.Where(o => o.ServiceId == lastFolderName).FirstOrDefault();
        ConnectorWorker = connectorWorker;
        return ConnectorWorker;
    }
}
