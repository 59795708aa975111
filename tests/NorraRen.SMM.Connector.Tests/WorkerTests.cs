/*
 * Each test starts a WorkerRun with its own database and server and seeds the server's State or
 * the local queue. It then polls with WaitUntil on post counts or local row counts and asserts on
 * server state and the accounting data file. Accounting re-reads that file on every access.
 * LocalCount opens a fresh context per call, so it sees committed rows. Received counts posts to a
 * route under a lock on State, the same object the tests lock while seeding it, and returns 0 for
 * a route never posted to.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Workers;
using NorraRen.SMM.Connector.Model;
using NorraRen.SMM.Connector.Stubs.AccountingApp;
using NorraRen.SMM.Connector.Stubs.ConnectorApi;

namespace NorraRen.SMM.Connector.Tests;

// Jobs 2-8: the connector worker's hosted services, through the host as its start builds it.
public class WorkerTests
{
    private static AccountingData Accounting => JsonSerializer.Deserialize<AccountingData>(File.ReadAllText(JsonAccountingApplicationManager.DataPath), JsonSerializerOptions.Web)!;
    private static int LocalCount<T>(Func<ConnectorAppDbContext, IQueryable<T>> set) { using var db = DbContextFactory.Create(); return set(db).Count(); }
    private static int Received(WorkerRun run, string route) { lock (run.Server.State) return run.Server.State.Received.TryGetValue(route, out var list) ? list.Count : 0; }

    [Fact]
    public async Task HubRun_IsAcknowledged_QueuedAndRun()
    {
        await using var run = await WorkerRun.StartAsync();
        // The hub context comes from the server's services, so the test can push Run to every
        // connected worker.
        var hub = run.Server.App.Services.GetRequiredService<Microsoft.AspNetCore.SignalR.IHubContext<ZirveHub, IConnectorClient>>();
        // This server-side action has the id that the Run call below names, so its Received flag
        // shows that the worker acknowledged it.
        lock (run.Server.State) run.Server.State.Actions.Add(new QueuedAction { Id = 1, Action = AppConnectorActions.AccountingUpdateCompanyList, Parameters = "{}" });

        await hub.Clients.All.Run(AppConnectorActions.AccountingUpdateCompanyList, "{}", 1);

        await WorkerRun.WaitUntil(() => Received(run, "accountingCompany/v2") == 1);
        Assert.True(run.Server.State.Actions.Single().Received);
        // The single company-list post carries a JSON array of two entries.
        Assert.Equal(2, run.Server.State.Received["accountingCompany/v2"].Single().GetArrayLength());
    }

    [Fact]
    public async Task HeartBeat_RegistersAnUnknownConnector_ThenDeliversAWaitingActionOnce()
    {
        await using var run = await WorkerRun.StartAsync();
        // The first heartbeat registers the unknown connector, and no telemetry exists yet at that
        // point.
        await WorkerRun.WaitUntil(() => run.Server.State.Connectors.ContainsKey(WorkerRun.ConnectorId));
        Assert.Empty(run.Server.State.Telemetry);
        await run.StopHostAsync();

        // The local action is pushed an hour ahead so it stays pending across the restart, which
        // is why the telemetry reports exactly one pending action.
        run.Queue("Bekleyen", "{}");
        using (var db = DbContextFactory.Create())
            db.ConnectorAppAction.ExecuteUpdate(o => o.SetProperty(a => a.PlannedRunTime, DateTime.Now.AddHours(1)));
        lock (run.Server.State)
        {
            run.Server.State.Actions.Add(new QueuedAction { Id = 1, Action = AppConnectorActions.AccountingUpdateCompanyList, Parameters = "{}" });
            run.Server.State.Actions.Add(new QueuedAction { Id = 2, Action = "Bekleyen", Parameters = "{}" });
        }
        await run.StartHostAsync();
        await WorkerRun.WaitUntil(() => Received(run, "accountingCompany/v2") == 1);
        var telemetry = run.Server.State.Telemetry[WorkerRun.ConnectorId];
        Assert.Equal(1, telemetry.PendingActionCount);
        Assert.True(run.Server.State.Actions.All(o => o.Received));
        // Exactly one local "Bekleyen" row remains after the server's action of the same name has
        // been delivered.
        Assert.Equal(1, LocalCount(db => db.ConnectorAppAction.Where(o => o.Action == "Bekleyen")));

        // After another restart, 3 s without a second company-list post shows that acknowledged
        // actions are not delivered again.
        await run.StopHostAsync();
        await run.StartHostAsync();
        await Task.Delay(3000);
        Assert.Equal(1, Received(run, "accountingCompany/v2"));
    }

    [Fact]
    public async Task EveryActionName_EndsOnTheServerAndInTheAccountingProgram()
    {
        await using var run = await WorkerRun.StartAsync();
        var company = WorkerRun.Company(1, "DEMO2026");
        run.Queue(AppConnectorActions.AccountingUpdateCompanyList, "{}");
        run.Queue(AppConnectorActions.AccountingUpdateCompanyData, company);
        run.Queue(AppConnectorActions.AccountingTransferDocuments, company);
        run.Queue(AppConnectorActions.OperatingLedgerTransferDocuments, WorkerRun.Company(2, "ESNAF2026"));
        run.Queue(AppConnectorActions.AccountingSyncDocuments, company);
        run.Queue(AppConnectorActions.OperatingLedgerSyncDocuments, WorkerRun.Company(2, "ESNAF2026"));
        // Replacing the opening brace puts the new account fields in front of the company fields
        // in the same JSON object.
        run.Queue(AppConnectorActions.AccountingCreateCurrentInAccountingPlan, company.Replace("{", "{\"AccountCode\":\"120.01.050\",\"CurrentTcVkn\":\"7777777777\",\"CurrentNameAlias\":\"Yeni Cari\","));
        run.Queue(AppConnectorActions.AccountingCreateAccounts, company);
        // The date range is added the same way, covering December of the company's accounting
        // year.
        run.Queue(AppConnectorActions.SmartMatchingSampleCollect, company.Replace("{", "{\"StartDate\":\"2026-12-01\",\"EndDate\":\"2026-12-31\","));
        run.Queue(AppConnectorActions.CreateLucaSession, "{\"Username\":\"luca\",\"Password\":\"gizli\",\"CustomerNumber\":\"42\",\"ApplicationKey\":\"app\"}");

        // Waits up to 60 s for all ten queued actions to leave the local queue.
        await WorkerRun.WaitUntil(() => LocalCount(db => db.ConnectorAppAction) == 0, 60);
        var state = run.Server.State;
        Assert.Equal(1, Received(run, "accountingCompany/v2"));
        Assert.Equal(3, Received(run, "accountingCompanyData"));
        Assert.Equal(1, Received(run, "accountingCompanySmartMatchingSample"));
        Assert.Equal(DocumentStatusType.Deleted, state.AccountingDocuments.Single(o => o.Id == 105).DocumentStatus);
        Assert.Equal(DocumentStatusType.Deleted, state.OperatingLedgerDocuments.Single(o => o.Id == 202).DocumentStatus);
        var plans = Accounting.Companies[0].AccountingPlans;
        Assert.Contains(plans, o => o.AccountCode == "120.01.050" && o.TcVkn == "7777777777");
        Assert.Contains(plans, o => o.AccountCode == "120.01.002" && o.AccountName == "Yeni Müşteri Ltd");
        using var db = DbContextFactory.Create();
        Assert.Equal("app", db.ConnectorLucaSession.Single().ApplicationKey);
        // Transfer results are polled rather than read at once, as they may arrive after the local
        // queue is empty.
        await WorkerRun.WaitUntil(() => state.AccountingDocuments.Count(o => o.DocumentStatus == DocumentStatusType.TransferSucceed) == 3);
        await WorkerRun.WaitUntil(() => state.OperatingLedgerDocuments.Single(o => o.Id == 201).DocumentStatus == DocumentStatusType.IsTransfered);
    }

    [Fact]
    public async Task AccountingTransfer_WritesVouchers_ReportsEachResult_AndRemovesTheRows()
    {
        await using var run = await WorkerRun.StartAsync();
        run.Queue(AppConnectorActions.AccountingTransferDocuments, WorkerRun.Company(1, "DEMO2026"));

        var documents = run.Server.State.AccountingDocuments;
        // The transfer counts as finished when six handed-out documents have moved past Extracted
        // and no local document rows are left.
        await WorkerRun.WaitUntil(() => documents.Count(o => o.HandedOut && o.DocumentStatus != DocumentStatusType.Extracted) == 6 && LocalCount(db => db.ConnectorAppDocument) == 0);
        Assert.Equal(DocumentStatusType.TransferSucceed, documents.Single(o => o.Id == 101).DocumentStatus);
        var failed = documents.Single(o => o.Id == 102);
        // A voucher line with an account code missing from the plan fails its document, with that
        // code in the message.
        Assert.Equal((DocumentStatusType.TransfereFailed, "Hesap planında bulunamadı: 120.99.999"), (failed.DocumentStatus, failed.ErrorMessage));
        Assert.All(documents.Where(o => o.Id is 106 or 107), o => Assert.Equal((DocumentStatusType.TransfereFailed, "Hesap planında bulunamadı: 102.99.999"), (o.DocumentStatus, o.ErrorMessage)));

        var vouchers = Accounting.Vouchers;
        Assert.Equal(2, vouchers.Count);
        // There are two vouchers in all. The one carrying two document ids holds 103 and 104, and
        // both documents report its FisNo and RefNo.
        var merged = vouchers.Single(o => o.DocumentIds.Count == 2);
        Assert.Equal(new[] { 103, 104 }, merged.DocumentIds);
        Assert.All(documents.Where(o => o.Id is 103 or 104), o => Assert.Equal((DocumentStatusType.TransferSucceed, merged.FisNo, merged.RefNo), (o.DocumentStatus, o.RefReceiptNumber, o.RefReceiptId)));
        // The merged voucher's two line-sum columns each total 650.
        Assert.Equal((650m, 650m), (merged.Lines.Sum(o => o.A), merged.Lines.Sum(o => o.B)));
    }

    [Fact]
    public async Task OperatingLedgerTransfer_WritesRecords_ReportsTransferredAndNotTransferred()
    {
        await using var run = await WorkerRun.StartAsync();
        run.Queue(AppConnectorActions.OperatingLedgerTransferDocuments, WorkerRun.Company(2, "ESNAF2026"));
        // The second company uses a different folder, and the wait below expects its document 203
        // to end as NotTransferred.
        run.Queue(AppConnectorActions.OperatingLedgerTransferDocuments, WorkerRun.Company(3, "YOK2026"));

        var documents = run.Server.State.OperatingLedgerDocuments;
        await WorkerRun.WaitUntil(() => documents.Single(o => o.Id == 203).DocumentStatus == DocumentStatusType.NotTransferred && LocalCount(db => db.ConnectorAppOperatingLedgerDocument) == 0);
        // Only one ledger record is written: document 201 with a total of 120.
        var record = Accounting.LedgerRecords.Single();
        var written = documents.Single(o => o.Id == 201);
        Assert.Equal((201, 120m), (record.DocumentId, record.TotalAmount));
        Assert.Equal((DocumentStatusType.IsTransfered, record.FisNo), (written.DocumentStatus, written.RefReceiptNumber));
    }

    [Fact]
    public async Task Warnings_ReachConnectorLogs_AndTheLastErrorReachesTelemetry()
    {
        await using var run = await WorkerRun.StartAsync(startHost: false);
        // Registers the connector in the server state directly, as a heartbeat from an unknown
        // connector otherwise would.
        run.Server.State.Connectors[WorkerRun.ConnectorId] = new ConnectorClientInfoRequestModel { ConnectorId = WorkerRun.ConnectorId };
        // Draining with int.MaxValue empties whatever is already buffered, so only the 205
        // warnings below are queued.
        RemoteLogBufferSink.Drain(int.MaxValue);
        for (var i = 0; i < 205; i++)
            RemoteLogBufferSink.Requeue([new ConnectorLogItemModel { Level = "Warning", Message = "uyarı " + i }]);

        // The error is logged after the host is built and before it starts.
        await run.StartHostAsync(host => host.Services.GetRequiredService<ILogger<AppActionWorker>>().LogError("Muhasebe programına bağlanılamadı"));

        await WorkerRun.WaitUntil(() => Received(run, "connectorLogs") == 1 && run.Server.State.Telemetry.Count == 1);
        // Only 200 of the 205 buffered warnings arrive in that single post.
        Assert.Equal(200, run.Server.State.Received["connectorLogs"].Single().GetArrayLength());
        Assert.Equal("Muhasebe programına bağlanılamadı", run.Server.State.Telemetry[WorkerRun.ConnectorId].LastErrorMessage);
    }

    [Fact]
    public async Task TestWorker_ResolvesItsServices_AndBuildsTheClient()
    {
        await using var run = await WorkerRun.StartAsync(startHost: false);
        // A separate host is built but never started. The probe calls the protected DoWork once,
        // and the test passes if that completes without throwing.
        using var host = Apps.WorkerApp.WorkerHost.Create([]);
        await new TestWorkerProbe(host.Services).Run();
    }

    private class TestWorkerProbe(IServiceProvider services) : AppTestWorker(services)
    {
        public Task Run() => DoWork(CancellationToken.None);
    }

    [Fact]
    public async Task FailingActions_AreRetriedAfterRunCountTimesTenSeconds_AndDroppedAfterTheFifth()
    {
        await using var run = await WorkerRun.StartAsync(startHost: false);
        run.Queue("BilinmeyenIslem", "{}");
        // SonDeneme starts at a run count of 4, so its next failure is the fifth.
        run.Queue("SonDeneme", "{}", runCount: 4);
        await run.StartHostAsync();

        // Waits until SonDeneme has been dropped and the unknown action has failed once.
        await WorkerRun.WaitUntil(() => LocalCount(db => db.ConnectorAppAction.Where(o => o.RunCount == 1)) == 1 && LocalCount(db => db.ConnectorAppAction) == 1);
        using var db = DbContextFactory.Create();
        var action = db.ConnectorAppAction.Single();
        Assert.Equal("BilinmeyenIslem", action.Action);
        // After one failure the run count is 1, so the next try is planned 1 × 10 = 10 s ahead.
        // The lower bound of 5 allows for time spent before this check.
        Assert.InRange((action.PlannedRunTime!.Value - DateTime.Now).TotalSeconds, 5, 10);
    }

    [Fact]
    public async Task RejectedStatusReport_KeepsTheRowsForTheNextPass()
    {
        await using var run = await WorkerRun.StartAsync(startHost: false);
        using (var db = DbContextFactory.Create())
        {
            // A local document row with id 999, already marked TransferSucceed, waiting for its
            // status report to be sent.
            db.ConnectorAppDocument.Add(new ConnectorAppDocument { ConnectorWorkerId = run.Worker.Id, NorraRenId = 999, DocumentStatus = DocumentStatusType.TransferSucceed, CurrencyCode = "TRY", UserInvoiceNumber = "X", MergeKey = "" });
            db.SaveChanges();
        }
        await run.StartHostAsync();
        // After 6 s of worker passes the row must still be there.
        await Task.Delay(6000);
        Assert.Equal(1, LocalCount(db => db.ConnectorAppDocument.Where(o => o.NorraRenId == 999)));
    }
}
