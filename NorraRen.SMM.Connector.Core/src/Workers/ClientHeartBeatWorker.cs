/*
 * Once a minute, sends the portal a telemetry snapshot: process and version details, hub
 * connection state, the last logged error and per-table row counts. If that call fails, a
 * heartbeat call is sent, and when either error text shows the connector is unknown on the server,
 * the connector is registered again; the cycle then ends. If the call succeeds, each pending
 * remote action in the reply is acknowledged and, when not already stored, added to the local
 * action table with a run time of now. The row counts use a short-lived context, and each action
 * uses a context of its own.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Core.Hub;
using NorraRen.SMM.Connector.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace NorraRen.SMM.Connector.Core.Workers
{
    /// <summary>
    /// Connector uygulamasının portalda canlı gözükmesini, hub bağlantı durumunu ve hangi sürümde
    /// çalıştığını periyodik olarak kaydeden arka plan işçisi.
    /// </summary>
    /// <remarks>
    /// Telemetri cevabıyla gelen bekleyen uzak komutlar (ConnectorAction) alındı olarak bildirilir ve
    /// yerelde yoksa lokal ConnectorAppAction tablosuna eklenir.
    /// </remarks>
    public class ClientHeartBeatWorker : WorkerBase
    {
        /// <summary>
        /// Parametreleri okunacak WorkerProvider,ILogger ve DbContext erişimini sağlayan yapılandırıcı.
        /// </summary>
        public ClientHeartBeatWorker(IServiceProvider services) : base(services)
        {

        }
        public override TimeSpan ServicePeriod => TimeSpan.FromMinutes(1); // 1 dakikada bir otomatik çalışacağı süre

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            WorkerProvider workerProvider = Services.GetRequiredService<WorkerProvider>();
            ConnectorWorker worker = workerProvider.GetCurrentWorker();

            ILogger<ClientHeartBeatWorker> _logger = Services.GetRequiredService<ILogger<ClientHeartBeatWorker>>();

            Process p = Process.GetCurrentProcess();
            // The worker version is the file version of the running process's main executable,
            // while the client version comes from VersionHelper.
            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(p.MainModule?.FileName);
            string clientVersion = VersionHelper.GetClientApplicationVersion();
            string workerVersion = fi.FileVersion;

            // The telemetry below reports the working set in whole megabytes by integer division,
            // for example 157,286,400 bytes / 1,048,576 = 150.
            AlleNixApiClient iSmmApiClient = new AlleNixApiClient(true);
            iSmmApiClient.SetAccessToken(worker.AccessToken);

            // Portal tarafında "son görülme" / "hub bağlı mı" göstergeleri için periyodik canlı durum bildirimi
            ConnectorTelemetryModel telemetry = new ConnectorTelemetryModel()
            {
                ConnectorId = worker.ServiceKey,
                WorkerVersion = workerVersion,
                ClientVersion = clientVersion,
                HubConnected = ConnectorHubClient.IsConnectedState,
                CpuCount = Environment.ProcessorCount,
                WorkingSetMb = (int)(p.WorkingSet64 / (1024 * 1024)),
                ProcessStartDate = p.StartTime,
                LastErrorDate = RemoteLogBufferSink.LastErrorDate,
                LastErrorMessage = RemoteLogBufferSink.LastErrorMessage
            };

            var dbContextFactory = Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>();
            // This context is disposed before the network call, so no database connection stays
            // open while the API responds.
            using (ConnectorAppDbContext connectorDbContext = await dbContextFactory.CreateDbContextAsync(cancellationToken))
            {
                // These counts include every row of this worker in each table, whatever its
                // status.
                telemetry.PendingDocumentCount = connectorDbContext.ConnectorAppDocument
                    .Count(o => o.ConnectorWorkerId == worker.Id);
                telemetry.PendingLedgerDocumentCount = connectorDbContext.ConnectorAppOperatingLedgerDocument
                    .Count(o => o.ConnectorWorkerId == worker.Id);
                telemetry.PendingActionCount = connectorDbContext.ConnectorAppAction
                    .Count(o => o.ConnectorWorkerId == worker.Id);
            }

            var apiResult = iSmmApiClient.SendConnectorTelemetry(telemetry);
            if (!apiResult.IsSuccess)
            {
                // Telemetri gönderilemezse heartbeat gönderilir; sunucu connector kaydını bulamadığını
                // bildirirse connector yeniden kaydedilir.
                var heartBeatResult = iSmmApiClient.ConnectorClientHeartBeat(worker.ServiceKey, workerVersion, clientVersion);
                // This is a substring match on the error text of either call, so a not-found reply
                // from the telemetry call or from the heartbeat call triggers registration.
                if ((apiResult.ErrorMessage ?? "").Contains("Connector bulunamad") ||
                    (heartBeatResult.ErrorMessage ?? "").Contains("Connector bulunamad"))
                {
                    // Registration sends the application type, service key and both versions. The
                    // result is only logged, and the worker record is not updated here.
                    var revalidate = iSmmApiClient.GetConnectorClientInfo(new ConnectorClientInfoRequestModel()
                    {
                        ApplicationType = worker.ApplicationType,
                        ConnectorId = worker.ServiceKey,
                        ClientVersion = clientVersion,
                        WorkerVersion = workerVersion,
                    });
                    _logger.Log(revalidate.IsSuccess ? LogLevel.Information : LogLevel.Error,
                        $"Connector kaydı sunucuda bulunamadı; yeniden kayıt {(revalidate.IsSuccess ? "başarılı" : "başarısız: " + revalidate.ErrorMessage)}");
                }
                // The cycle returns after the fallback whether or not it succeeded, so no pending
                // actions are handled until a later telemetry call succeeds.
                return;
            }

            // Telemetri cevabı ile gelen bekleyen uzak komutlar alındı olarak bildirilir ve aynı komut
            // yerelde yoksa lokal ConnectorAppAction tablosuna eklenir.
            foreach (var action in apiResult.Data?.PendingActions ?? new List<ConnectorPendingActionModel>())
            {
                // Each action has its own try block and context, so one failing action does not
                // stop the loop or undo actions already saved.
                try
                {
                    using var actionScope = await dbContextFactory.CreateDbContextAsync(cancellationToken);
                    // A duplicate is matched on worker, action name and argument string together,
                    // and the check runs before the acknowledgement.
                    var exists = actionScope.ConnectorAppAction
                        .Any(o => o.ConnectorWorkerId == worker.Id && o.Action == action.Action && o.Arguments == action.Parameters);
                    // The acknowledgement is sent even when the action already exists locally. The
                    // action is stored only when it is new, the call succeeded and the reply data
                    // is exactly "ok".
                    var ack = iSmmApiClient.SetActionReceived(action.Id);
                    if (!exists && ack.IsSuccess && ack.Data == "ok")
                    {
                        // New actions start with a run count of 0 and a planned run time of the
                        // current local time.
                        actionScope.ConnectorAppAction.Add(new ConnectorAppAction
                        {
                            ConnectorWorkerId = worker.Id,
                            Action = action.Action,
                            Arguments = action.Parameters,
                            PlannedRunTime = DateTime.Now,
                            RunCount = 0
                        });
                        actionScope.SaveChanges();
                        _logger.LogInformation($"Action received via telemetry -> {action.Action} Id={action.Id}");
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the loop continues with the next
                    // action.
                    _logger.LogError($"Telemetry action alınamadı -> {ex.Message}");
                }
            }
        }
    }
}
