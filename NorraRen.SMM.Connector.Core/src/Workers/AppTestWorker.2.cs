/*
 * Runs a worker step every two seconds that resolves the current worker, a logger, a new connector
 * database context and the accounting manager, then builds an API client with the worker's access
 * token; it reads and sends no documents.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace NorraRen.SMM.Connector.Core.Workers
{
    public class AppTestWorker : WorkerBase
    {
        public AppTestWorker(IServiceProvider services) : base(services)
        {
        }

        public override TimeSpan ServicePeriod
        {
            get
            {
                return TimeSpan.FromSeconds(2);
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            WorkerProvider workerProvider = Services.GetRequiredService<WorkerProvider>();
            var worker = workerProvider.GetCurrentWorker();

            ILogger<AppTestWorker> _logger = Services.GetRequiredService<ILogger<AppTestWorker>>();

            IDbContextFactory<ConnectorAppDbContext> connectorAppDbContextFactory = Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>();
            ConnectorAppDbContext appDbContext = await connectorAppDbContextFactory.CreateDbContextAsync(cancellationToken);

            var accApplicationManager = Services.GetRequiredService<IAccountingApplicationManager>();

            AlleNixApiClient alleNixApiClient = new AlleNixApiClient(true);
            // The token is taken from the worker returned by WorkerProvider, so a null worker
            // makes this line throw a NullReferenceException.
            alleNixApiClient.SetAccessToken(worker.AccessToken);
        }
    }
}
