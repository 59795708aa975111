/*
 * These tests work on the real local data folder and log folder, so the assembly turns off
 * parallel runs and the database tests first delete the data folder. The first test checks that
 * GetConnectorParameters builds the full schema on a fresh machine and that each entity
 * round-trips through a second context. The second migrates only up to an older migration, adds a
 * row by SQL, and checks that GetConnectorParameters brings the database up to date without losing
 * that row. The logging test checks both the file sink and the remote buffer that the same logger
 * feeds.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Model;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorraRen.SMM.Connector.Tests;

// Jobs 9 and 17: the local SQLite store and the program's log.
public class DatabaseAndLoggingTests
{
    /// <summary>
    /// Pooled SQLite connections can keep the database file open, so the pools are cleared before
    /// the folder is deleted.
    /// </summary>
    internal static void DeleteDatabase()
    {
        SqliteConnection.ClearAllPools();
        if (Directory.Exists(ApplicationDirectories.GetDataFolder()))
            Directory.Delete(ApplicationDirectories.GetDataFolder(), true);
    }

    [Fact]
    public void GetConnectorParameters_CreatesEveryTableOnAFreshMachine_AndReturnsTheSameRow()
    {
        DeleteDatabase();

        // On an empty folder this creates the database and the default parameters row; a second
        // call returns the same row rather than a new one.
        var parameters = ConfigurationHelper.GetConnectorParameters();
        Assert.Equal("https://api.connector.example/", parameters.ApiUrl);
        Assert.Equal(parameters.Id, ConfigurationHelper.GetConnectorParameters().Id);

        using var db = DbContextFactory.Create();
        var connection = db.Database.GetDbConnection();
        connection.Open();
        foreach (var entityType in db.Model.GetEntityTypes())
        {
            using var command = connection.CreateCommand();
            command.CommandText = $"SELECT name FROM pragma_table_info('{entityType.GetTableName()}')";
            var columns = new List<string>();
            using (var reader = command.ExecuteReader())
                while (reader.Read()) columns.Add(reader.GetString(0));
            foreach (var property in entityType.GetProperties())
                Assert.Contains(property.GetColumnName(), columns);
        }

        // The worker is saved first so that its generated Id exists before the child rows use it
        // as their foreign key.
        var worker = new ConnectorWorker { ServiceId = "w1", ServiceKey = "k1", ApplicationType = ClientApplicationType.Orka, LastUpdateTryDate = DateTime.Now };
        db.ConnectorWorker.Add(worker);
        db.SaveChanges();
        db.ConnectorAppAction.Add(new ConnectorAppAction { ConnectorWorkerId = worker.Id, Action = "A", Arguments = "{}", PlannedRunTime = DateTime.Now });
        db.ConnectorLucaSession.Add(new ConnectorLucaSession { ConnectorWorkerId = worker.Id, ApplicationKey = "key" });
        db.ConnectorAppDocument.Add(new ConnectorAppDocument
        {
            ConnectorWorkerId = worker.Id, CurrencyCode = "TRY", UserInvoiceNumber = "F1", OrkaDocumentTypeId = 3,
            ConnectorAppDocumentLines = new List<ConnectorAppDocumentLine> { new() { AccountingPlanId = "120", A = 10.5m }, new() { AccountingPlanId = "600", B = 10.5m } }
        });
        db.ConnectorAppOperatingLedgerDocument.Add(new ConnectorAppOperatingLedgerDocument
        {
            ConnectorWorkerId = worker.Id, CurrencyCode = "TRY", UserInvoiceNumber = "L1",
            ConnectorAppOperatingLedgerDocumentLines = new List<ConnectorAppOperatingLedgerDocumentLine> { new() { BaseAmount = 100 } }
        });
        db.SaveChanges();

        // A second context has nothing tracked, so everything read below comes from the file.
        using var read = DbContextFactory.Create();
        var document = read.ConnectorAppDocument.Single(o => o.UserInvoiceNumber == "F1");
        // Ordering by Id follows insertion order; the second line set only B, so its A reads back
        // as 0.
        Assert.Equal(new[] { 10.5m, 0m }, document.ConnectorAppDocumentLines.OrderBy(o => o.Id).Select(o => o.A));
        // The worker navigation is read without Include, so this passes only if the context loads
        // it on access.
        Assert.Equal("w1", document.ConnectorWorker.ServiceId);
        Assert.Equal(100m, read.ConnectorAppOperatingLedgerDocument.Single().ConnectorAppOperatingLedgerDocumentLines.Single().BaseAmount);
        Assert.Equal("key", read.ConnectorLucaSession.Single().ApplicationKey);
        Assert.Equal("A", read.ConnectorAppAction.Single().Action);
    }

    [Fact]
    public void GetConnectorParameters_MigratesAnOlderInstall_KeepingItsRows()
    {
        DeleteDatabase();
        // SQLite cannot create a database file in a missing folder, and nothing has created the
        // folder since the delete.
        Directory.CreateDirectory(ApplicationDirectories.GetDataFolder());
        using (var old = DbContextFactory.Create())
        {
            // Migrating only up to this named migration reproduces an older install's schema, and
            // the INSERT lists the ConnectorWorker columns as they were at that point.
            old.GetService<IMigrator>().Migrate("Added_ConnectorWorker_ServiceKey");
            old.Database.ExecuteSqlRaw(
                "INSERT INTO ConnectorWorker (UserId, ServiceId, ServiceKey, ServiceName, ConnectorWorkerStatus, ServicePath, ApplicationType, AccessToken, Username, SqlServerName, SqlDatabaseName, SqlDatabaseUser, SqlDatabasePassword, SqlIntegratedSecurity, MikroKomGmsNetDataPath, ZirveDataPath) " +
                "VALUES (7, 'old-service', 'old-key', 'Zirve', 1, '', 1, 'token', 'user', '', '', '', '', 0, '', 'C:\\Zirve')");
        }

        // This call has to apply the remaining migrations, which the empty pending list below
        // confirms.
        ConfigurationHelper.GetConnectorParameters();

        using var db = DbContextFactory.Create();
        Assert.Empty(db.Database.GetPendingMigrations());
        var worker = db.ConnectorWorker.Single();
        Assert.Equal(("old-service", "old-key", "token", 7), (worker.ServiceId, worker.ServiceKey, worker.AccessToken, worker.UserId));
        // A column added by a later migration reads as null on the old row.
        Assert.Null(worker.LastUpdateTryDate);
    }

    [Fact]
    public void GetLogger_WritesTheLogFile_AndFeedsTheRemoteBufferWithWarningsAndErrors()
    {
        // Draining everything first removes entries left by earlier tests, so only this logger's
        // entries are counted.
        RemoteLogBufferSink.Drain(int.MaxValue);
        var appName = "LogTest" + Guid.NewGuid().ToString("N");

        // Disposing the logger flushes its sinks before the file is read.
        using (var logger = (Serilog.Core.Logger)LoggingProvider.GetLogger(appName))
        {
            logger.Information("bilgi satırı");
            logger.Warning("uyarı satırı");
            logger.Error(new InvalidOperationException("iç hata"), "hata satırı");
        }

        // The log file is named after the app name, so the unique name gives a fresh file.
        var text = File.ReadAllText(Path.Combine("/İşteÇözüm/Log", appName + ".txt"));
        Assert.Contains("bilgi satırı", text);
        var drained = RemoteLogBufferSink.Drain(200);
        // The Information line goes only to the file; the buffer keeps the warning and the error,
        // in order.
        Assert.Equal(new[] { "Warning", "Error" }, drained.Select(o => o.Level));
        // The last error keeps the log message and the exception's message, joined by " | ".
        Assert.Equal("hata satırı | iç hata", RemoteLogBufferSink.LastErrorMessage);
    }
}
