/*
 * Every two seconds, gets the current worker, a logger and the accounting application manager,
 * opens a fresh database context, and creates an API client authorized with the worker's access
 * token. The method then returns, and the using declaration disposes the context at that point.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace NorraRen.SMM.Connector.Core.Workers
{
    /// <summary>
    /// Test amaçlı arka plan işçisi; gerekli servisleri çözümler ve API istemcisini hazırlar.
    /// </summary>
    public class AppTestWorker : WorkerBase
    {
        /// <summary>
        /// Parametreleri okunacak WorkerProvider,ILogger ve DbContext erişimini sağlayan yapılandırıcı.
        /// </summary>
        public AppTestWorker(IServiceProvider services) : base(services)
        {

        }
        /// <summary>
        /// The 2-second period is the shortest among these workers.
        /// </summary>
        public override TimeSpan ServicePeriod => TimeSpan.FromSeconds(2); // 2 saniyede bir otomatik çalışacağı süre

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            WorkerProvider workerProvider = Services.GetRequiredService<WorkerProvider>();
            ConnectorWorker worker = workerProvider.GetCurrentWorker();

            ILogger<AppTestWorker> _logger = Services.GetRequiredService<ILogger<AppTestWorker>>();
            var contextFactory = Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>();
            using ConnectorAppDbContext connectorDbContext = await contextFactory.CreateDbContextAsync(cancellationToken);
            IAccountingApplicationManager iAccountingApplicationManager = Services.GetRequiredService<IAccountingApplicationManager>();
            AlleNixApiClient iSmmApiClient = new AlleNixApiClient(true);
            // The token comes from the worker that GetCurrentWorker returned in this same run.
            iSmmApiClient.SetAccessToken(worker.AccessToken);

        }
    }
}
