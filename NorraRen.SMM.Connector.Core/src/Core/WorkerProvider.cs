/*
 * Finds the ConnectorWorker row for the running process by matching ServiceId to the name of the
 * folder that holds the main executable. The result is cached on the instance.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace NorraRen.SMM.Connector.Core.Core
{
    public class WorkerProvider
    {
        public WorkerProvider()
        {
        }

        ConnectorWorker ConnectorWorker { get; set; }
        public ConnectorWorker GetCurrentWorker()
        {
            if (ConnectorWorker != null)
            {
                return ConnectorWorker;
            }
            var moduleFileName = Process.GetCurrentProcess().MainModule.FileName;
            var lastFolderName = Path.GetFileName(Path.GetDirectoryName(moduleFileName));
            using var dbContext = DbContextFactory.Create();
            var worker = dbContext.ConnectorWorker
                .Where(o => o.ServiceId == lastFolderName)
                .FirstOrDefault();
            // A null result is stored too, but null fails the cache check, so the next call
            // queries the database again.
            ConnectorWorker = worker;
            return ConnectorWorker;
        }
    }
}
