/*
 * StartAsync deletes the local database, starts a StubServer from portal.json and copies
 * accounting.json to where the accounting manager reads it. It then points the stored parameters
 * at that server, logs in for a token and inserts a ConnectorWorker row, and can also start the
 * host. The login needs the running server, so this order matters. Queue adds due actions,
 * WaitUntil polls, and the stop and start methods restart the host on the same database and
 * server.
 */
using System.Text.Json;
using Microsoft.Extensions.Hosting;
using NorraRen.SMM.Connector.Apps.WorkerApp;
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Model;
using NorraRen.SMM.Connector.Stubs.AccountingApp;
using NorraRen.SMM.Connector.Stubs.ConnectorApi;

namespace NorraRen.SMM.Connector.Tests;

/// <summary>
/// The connector worker as its start builds it, against the stand-in server with the sample portal and
/// accounting data, on a fresh local database with this process's worker row.
/// </summary>
public sealed class WorkerRun : IAsyncDisposable
{
    public const string ConnectorId = "test-connector";
    public StubServer Server { get; private set; } = null!;
    public IHost? Host { get; private set; }
    public ConnectorWorker Worker { get; private set; } = null!;

    /// <summary>
    /// Tests add extra fields by replacing the opening brace of this JSON.
    /// </summary>
    public static string Company(int id, string folder) => JsonSerializer.Serialize(new ConnectorActionAccountingSyncDocuments
    {
        UserAccountingCompanyId = id, CompanyName = "Firma " + id, AccountingYear = 2026, Month = 12, RefDatabaseFolder = folder, RefTableCode = "01", RefCompanyId = id.ToString()
    });

    public static async Task<WorkerRun> StartAsync(bool startHost = true)
    {
        DatabaseAndLoggingTests.DeleteDatabase();
        var run = new WorkerRun
        {
            Server = await StubServer.StartAsync(JsonSerializer.Deserialize<PortalState>(File.ReadAllText("portal.json"), JsonSerializerOptions.Web)),
        };
        Directory.CreateDirectory(ApplicationDirectories.GetConfigFolder());
        File.Copy("accounting.json", JsonAccountingApplicationManager.DataPath, true);

        var parameters = ConfigurationHelper.GetConnectorParameters();
        using var db = DbContextFactory.Create();
        // Attaching before the assignments lets EF Core track the changed URLs. The SaveChanges
        // call below then writes them together with the new worker row.
        db.ConnectorParameters.Attach(parameters);
        parameters.ApiUrl = parameters.DownloadApiUrl = run.Server.Url;
        var token = new AlleNixApiClient(run.Server.Url, run.Server.Url).GetAccessToken(new ConnectorLoginRequestModel { Username = "demo", Password = "demo123" }).Data;
        run.Worker = new ConnectorWorker
        {
            ServiceId = Path.GetFileName(Path.GetDirectoryName(Environment.ProcessPath)),
            ServiceKey = ConnectorId,
            AccessToken = token,
            ApplicationType = ClientApplicationType.Orka,
        };
        db.ConnectorWorker.Add(run.Worker);
        db.SaveChanges();
        if (startHost)
            await run.StartHostAsync();
        return run;
    }

    /// <summary>
    /// Builds a new host without stopping any current one, so callers must stop the previous host
    /// first. beforeStart runs after the build and before the start.
    /// </summary>
    public async Task StartHostAsync(Action<IHost>? beforeStart = null)
    {
        Host = WorkerHost.Create([]);
        beforeStart?.Invoke(Host);
        await Host.StartAsync();
    }

    public async Task StopHostAsync()
    {
        await Host!.StopAsync();
        Host.Dispose();
        Host = null;
    }

    public void Queue(string action, string arguments, int runCount = 0)
    {
        using var db = DbContextFactory.Create();
        // A planned time one second in the past makes the action due at once.
        db.ConnectorAppAction.Add(new ConnectorAppAction { ConnectorWorkerId = Worker.Id, Action = action, Arguments = arguments, RunCount = runCount, PlannedRunTime = DateTime.Now.AddSeconds(-1) });
        db.SaveChanges();
    }

    public static async Task WaitUntil(Func<bool> condition, int seconds = 30)
    {
        // Checks the condition before each 200 ms delay and fails the test once the deadline
        // passes; the default 30 s allows about 150 checks.
        for (var end = DateTime.Now.AddSeconds(seconds); !condition(); await Task.Delay(200))
            Assert.True(DateTime.Now < end, "Beklenen durum oluşmadı");
    }

    public async ValueTask DisposeAsync()
    {
        // The host is stopped before the server it talks to is disposed.
        if (Host != null)
            await StopHostAsync();
        await Server.DisposeAsync();
    }
}
