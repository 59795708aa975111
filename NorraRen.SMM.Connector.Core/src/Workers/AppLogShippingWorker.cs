using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.Extensions.DependencyInjection;

namespace NorraRen.SMM.Connector.Core.Workers
{
    /// <summary>
    /// Connector tarafında loglanan uygulama log kayıtlarını
    /// periyodik olarak toplu halde NORRAREN sistemine gönderen arka plan işçisi.
    /// </summary>
    /// <remarks>
    /// Log kaynağı <see cref="RemoteLogBufferSink"/> olup her çalışmada en fazla 200 kayıt alınır.
    /// Gönderim başarısız olursa kayıtlar kuyruğa iade edilir.
    /// </remarks>
    public class AppLogShippingWorker : WorkerBase
    {
        /// <summary>
        /// Parametreleri okunacak WorkerProvider erişimini sağlayan yapılandırıcı.
        /// </summary>
        public AppLogShippingWorker(IServiceProvider services) : base(services)
        {
        }

        public override TimeSpan ServicePeriod => TimeSpan.FromMinutes(1); // 1 dakikada bir otomatik çalışacağı süre

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // At most 200 entries are taken per run. An empty drain returns before any worker
            // lookup or API call.
            var drained = RemoteLogBufferSink.Drain(200);
            if (drained.Count == 0) return;

            ConnectorWorker worker = Services.GetRequiredService<WorkerProvider>().GetCurrentWorker();
            AlleNixApiClient iSmmApiClient = new AlleNixApiClient(true);
            iSmmApiClient.SetAccessToken(worker.AccessToken);
            // On an unsuccessful result the same batch goes back to the buffer, so it is sent
            // again on a later run, one minute apart.
            if (!iSmmApiClient.SendConnectorLogs(drained).IsSuccess)
            {
                RemoteLogBufferSink.Requeue(drained);
            }
        }
    }
}
