/*
 * Builds the generic host for one connector worker process: a Serilog logger named for the
 * service, shared singletons, a SQLite context factory and seven hosted services, which start when
 * Program calls Run.
 */
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Hub;
using NorraRen.SMM.Connector.Core.Workers;
using NorraRen.SMM.Connector.Stubs.AccountingApp;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace NorraRen.SMM.Connector.Apps.WorkerApp;

public static class WorkerHost
{
    /// <summary>
    /// Connector worker'ı: Core'un işçileri ve hub istemcisi, çalışan dosyanın klasör adıyla (ServiceId) bulunan
    /// ConnectorWorker kaydı için çalışır. Log dosyasının adı da bu klasör adıdır.
    /// </summary>
    public static IHost Create(string[] args)
    {
        // For a process at .../W7/worker.exe this yields W7; a null ProcessPath passes through
        // both calls and leaves serviceId null.
        var serviceId = Path.GetFileName(Path.GetDirectoryName(Environment.ProcessPath));
        var builder = Host.CreateApplicationBuilder(args);
        // The true argument has the host dispose the logger with the service provider, which
        // flushes pending events.
        builder.Services.AddSerilog(LoggingProvider.GetLogger(serviceId), true);
        builder.Services.AddSingleton<WorkerProvider>();
        // A factory lets singleton hosted services create their own short-lived contexts, all on
        // the same SQLite file.
        builder.Services.AddDbContextFactory<ConnectorAppDbContext>(o => o.UseSqlite("Data Source=" + ApplicationDirectories.GetDatabasePath()));
        builder.Services.AddSingleton<IAccountingApplicationManager, JsonAccountingApplicationManager>();
        // The host starts these hosted services one after another in this order and stops them in
        // reverse.
        builder.Services.AddHostedService<ConnectorHubClient>();
        builder.Services.AddHostedService<AppActionWorker>();
        builder.Services.AddHostedService<AppAccountingTransferWorker>();
        builder.Services.AddHostedService<AppOperatingLedgerTransferWorker>();
        builder.Services.AddHostedService<AppLogShippingWorker>();
        builder.Services.AddHostedService<ClientHeartBeatWorker>();
        builder.Services.AddHostedService<AppTestWorker>();
        return builder.Build();
    }
}
