/*
 * Sends a heartbeat for the current worker once a minute, reporting its service key together with
 * two version strings: one from VersionHelper and one read from the file version info of the
 * running executable.
 */
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace NorraRen.SMM.Connector.Core.Workers
{
    public class ClientHeartBeatWorker : WorkerBase
    {
        public ClientHeartBeatWorker(IServiceProvider services) : base(services)
        {
        }

        public override TimeSpan ServicePeriod
        {
            get
            {
                return TimeSpan.FromMinutes(1);
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            WorkerProvider workerProvider = Services.GetRequiredService<WorkerProvider>();
            var worker = workerProvider.GetCurrentWorker();

            // MainModule can be null, and in that case a null file name is passed on to
            // GetVersionInfo.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule?.FileName);

            string ver = VersionHelper.GetClientApplicationVersion();
            string ver2 = fileVersionInfo.FileVersion;

            AlleNixApiClient alleNixApiClient = new AlleNixApiClient(true);
            alleNixApiClient.SetAccessToken(worker.AccessToken);
            // The executable's file version is passed as the second argument and the helper's
            // version as the third.
            alleNixApiClient.ConnectorClientHeartBeat(worker.ServiceKey, ver2, ver);
        }
    }
}
