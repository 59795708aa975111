// Stand-in of the connector API server (see Program.cs): routes, hub and the portal's side.
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Stubs.ConnectorApi;

public class PortalUser : AppUserInfoDto
{
    public string? Password { get; set; }
    public string? DealerName { get; set; }
}

public class PortalAccountingDocument : AccountingCompanyDocumentModel
{
    public int UserAccountingCompanyId { get; set; }
    public bool HandedOut { get; set; }
    public int RefReceiptId { get; set; }
    public string? RefReceiptNumber { get; set; }
    public string? ErrorMessage { get; set; }
}

public class PortalOperatingLedgerDocument : OperatingLedgerDocumentModel
{
    public int UserAccountingCompanyId { get; set; }
    public bool HandedOut { get; set; }
    public int RefReceiptId { get; set; }
    public string? RefReceiptNumber { get; set; }
}

public class PortalAccountToCreate : CompanyCreateAccountModel
{
    public int UserAccountingCompanyId { get; set; }
}

public class QueuedAction : ConnectorPendingActionModel
{
    public string? ConnectorId { get; set; }
    public bool Received { get; set; }
}

/// <summary>
/// What the portal holds: read from the data file at start, then changed by what the server receives.
/// </summary>
public class PortalState
{
    public List<PortalUser> Users { get; set; } = [];
    public List<PortalAccountingDocument> AccountingDocuments { get; set; } = [];
    public List<PortalOperatingLedgerDocument> OperatingLedgerDocuments { get; set; } = [];
    public List<PortalAccountToCreate> AccountsToCreate { get; set; } = [];
    public Dictionary<string, int> Tokens { get; set; } = [];
    public Dictionary<string, ConnectorClientInfoRequestModel> Connectors { get; set; } = [];
    public Dictionary<string, ConnectorTelemetryModel> Telemetry { get; set; } = [];
    public Dictionary<string, string?> ClientHeartBeats { get; set; } = [];
    public List<QueuedAction> Actions { get; set; } = [];
    public Dictionary<string, List<JsonElement>> Received { get; set; } = [];
}

public class ZirveHub : Hub<IConnectorClient>
{
}

/// <summary>
/// The document query as the client sends it: empty parameters for the filters it leaves out.
/// </summary>
public record DocumentQuery(int CompanyId, string? DocumentStatus, string? ModuleType, string? StartDate, string? EndDate)
{
    public DocumentStatusType? Status => string.IsNullOrEmpty(DocumentStatus) ? null : (DocumentStatusType)int.Parse(DocumentStatus);

    public bool Matches(int companyId, DocumentStatusType status, DocumentModuleType module, DateTime date) =>
        companyId == CompanyId && (Status == null || status == Status)
        && (string.IsNullOrEmpty(ModuleType) || (int)module == int.Parse(ModuleType))
        && (string.IsNullOrEmpty(StartDate) || date >= DateTime.Parse(StartDate, CultureInfo.InvariantCulture))
        && (string.IsNullOrEmpty(EndDate) || date < DateTime.Parse(EndDate, CultureInfo.InvariantCulture));
}

public static class ConnectorApiServer
{
    private static readonly string[] OpenPaths = ["/token", "/downloadConnector", "/downloadUpdater", "/downloadClient", "/hubs", "/portal"];

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSignalR();
        var app = builder.Build();

        var dataFile = app.Configuration["data"];
        var state = dataFile != null
            ? JsonSerializer.Deserialize<PortalState>(File.ReadAllText(dataFile), JsonSerializerOptions.Web)!
            : new PortalState();
        var packages = app.Configuration["packages"] ?? Path.Combine(AppContext.BaseDirectory, "packages");
        var hub = app.Services.GetRequiredService<IHubContext<ZirveHub, IConnectorClient>>();

        ConnectorApiResult<T> Ok<T>(T data) => new() { IsSuccess = true, Data = data };
        ConnectorApiResult<T> Fail<T>(string message) => new() { IsSuccess = false, ErrorMessage = message };
        PortalUser UserOf(HttpContext context) => state.Users.Single(o => o.Id == (int)context.Items["userId"]!);
        string? VersionOf(string file)
        {
            var path = Path.Combine(packages, file);
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion : null;
        }
        ConnectorInfoModel Versions() => new()
        {
            CurrentConnectorVersion = VersionOf("connector/NorraRen.SMM.Connector.Apps.ClientApp.exe"),
            CurrentUpdaterVersion = VersionOf("updater/NorraRen.SMM.Connector.Apps.UpdaterApp.exe"),
        };
        ConnectorApiResult<string> Keep(string route, JsonElement body)
        {
            lock (state)
            {
                if (!state.Received.TryGetValue(route, out var list))
                    state.Received[route] = list = [];
                list.Add(body.Clone());
            }
            return Ok("ok");
        }
        ConnectorApiResult<string> SetStatuses<T>(List<T> documents, Func<T, int> idOf, List<AccountingUpdateDocumentStatusModel> updates, Action<T, AccountingUpdateDocumentStatusModel> set)
        {
            lock (state)
            {
                foreach (var update in updates)
                {
                    var document = documents.FirstOrDefault(o => idOf(o) == update.Id);
                    if (document == null)
                        return Fail<string>($"Belge bulunamadı: {update.Id}");
                    set(document, update);
                }
            }
            return Ok("ok");
        }
        IResult Zip(string folder)
        {
            var source = Path.Combine(packages, folder);
            if (!Directory.Exists(source))
                return Results.NotFound();
            var stream = new MemoryStream();
            ZipFile.CreateFromDirectory(source, stream);
            return Results.Bytes(stream.ToArray(), "application/zip", folder + ".zip");
        }

        // Only a missing or unknown token is refused with 401; every other refusal is IsSuccess false.
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            if (!OpenPaths.Any(o => path.StartsWith(o, StringComparison.OrdinalIgnoreCase)) || (path == "/token" && HttpMethods.IsGet(context.Request.Method)))
            {
                var header = context.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ") ? header["Bearer ".Length..] : "";
                int userId;
                lock (state)
                {
                    if (!state.Tokens.TryGetValue(token, out userId))
                    {
                        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                }
                context.Items["userId"] = userId;
            }
            await next();
        });

        app.MapPost("/token", (ConnectorLoginRequestModel login) =>
        {
            var user = state.Users.FirstOrDefault(o => o.Username == login.Username && o.Password == login.Password);
            if (user == null)
                return Fail<string>("Kullanıcı adı veya şifre hatalı!");
            var token = Guid.NewGuid().ToString("N");
            lock (state) state.Tokens[token] = user.Id;
            return Ok(token);
        });
        app.MapGet("/token", (HttpContext context) => Ok(UserOf(context).Username));
        app.MapGet("/userInfo", (HttpContext context) =>
        {
            var user = UserOf(context);
            return Ok(new AppUserInfoDto { Id = user.Id, Username = user.Username, Mail = user.Mail, Name = user.Name, ClientApplicationType = user.ClientApplicationType });
        });

        app.MapGet("/connectorInfo", () => Ok(Versions()));
        app.MapPost("/connectorClient", (ConnectorClientInfoRequestModel request) =>
        {
            lock (state) state.Connectors[request.ConnectorId] = request;
            return Ok(new ConnectorClientInfoModel
            {
                ApplicationType = request.ApplicationType,
                ConnectorId = request.ConnectorId,
                ClientVersion = request.ClientVersion,
                WorkerVersion = request.WorkerVersion,
                CurrentWorkerVersion = Versions().CurrentConnectorVersion,
            });
        });
        app.MapGet("/connectorClient", (string ConnectorId, string? WorkerVersion, string? ClientVersion) =>
        {
            lock (state)
            {
                if (!state.Connectors.TryGetValue(ConnectorId, out var connector))
                    return Fail<string>("Connector bulunamadı");
                connector.WorkerVersion = WorkerVersion;
                connector.ClientVersion = ClientVersion;
                return Ok("ok");
            }
        });
        app.MapPost("/connectorTelemetry", (ConnectorTelemetryModel telemetry) =>
        {
            lock (state)
            {
                if (telemetry.ConnectorId == null || !state.Connectors.ContainsKey(telemetry.ConnectorId))
                    return Fail<ConnectorTelemetryResponseModel>("Connector bulunamadı");
                state.Telemetry[telemetry.ConnectorId] = telemetry;
                return Ok(new ConnectorTelemetryResponseModel
                {
                    PendingActions = state.Actions
                        .Where(o => !o.Received && (o.ConnectorId == null || o.ConnectorId == telemetry.ConnectorId))
                        .Select(o => new ConnectorPendingActionModel { Id = o.Id, Action = o.Action, Parameters = o.Parameters })
                        .ToList()
                });
            }
        });
        app.MapGet("/deleteConnectorClient", (string ConnectorId) =>
        {
            lock (state) return state.Connectors.Remove(ConnectorId) ? Ok("ok") : Fail<string>("Connector bulunamadı");
        });
        app.MapPost("/client", (HttpContext context, ConnectorInfoRequestModel request) =>
        {
            var user = UserOf(context);
            var versions = Versions();
            lock (state)
            {
                return Ok(new ConnectorInfoResult
                {
                    DealerName = user.DealerName,
                    AccountantName = user.Name,
                    AccountantUsername = user.Username,
                    ClientApplicationType = request.ApplicationType ?? user.ClientApplicationType,
                    ClientApplicationVersion = request.ApplicationVersion,
                    ConnectorApplicationVersion = versions.CurrentConnectorVersion,
                    ConnectorUpdaterVersion = versions.CurrentUpdaterVersion,
                    IsConnected = state.Connectors.ContainsKey(request.ConnectorId),
                });
            }
        });
        app.MapGet("/client", (string ConnectorId, string? AppVersion) =>
        {
            lock (state) state.ClientHeartBeats[ConnectorId] = AppVersion;
            return Ok("ok");
        });

        foreach (var route in new[] { "accountingCompany/v2", "accountingCompanyData", "accountingCompanySmartMatchingSample", "lucaSession", "connectorLogs", "connectorLogArchive", "connectorNotification" })
        {
            var name = route;
            app.MapPost("/" + route, (JsonElement body) => Keep(name, body));
        }

        // A document handed out for an Accepted query is marked on the portal and comes back in the
        // status the connector takes next.
        app.MapGet("/accountingCompanyDocument", (int UserAccountingCompanyId, string? DocumentStatus, string? ModuleType, string? StartDate, string? EndDate) =>
        {
            lock (state)
            {
                var query = new DocumentQuery(UserAccountingCompanyId, DocumentStatus, ModuleType, StartDate, EndDate);
                var documents = state.AccountingDocuments.Where(o => query.Matches(o.UserAccountingCompanyId, o.DocumentStatus, o.ModuleType, o.DocumentDate)).ToList();
                if (query.Status == DocumentStatusType.Accepted)
                    documents.ForEach(o => { o.HandedOut = true; o.DocumentStatus = DocumentStatusType.Extracted; });
                return Ok(documents.Cast<AccountingCompanyDocumentModel>().ToList());
            }
        });
        app.MapGet("/operatingLedgerDocument", (int UserAccountingCompanyId, string? DocumentStatus, string? ModuleType, string? StartDate, string? EndDate) =>
        {
            lock (state)
            {
                var query = new DocumentQuery(UserAccountingCompanyId, DocumentStatus, ModuleType, StartDate, EndDate);
                var documents = state.OperatingLedgerDocuments.Where(o => query.Matches(o.UserAccountingCompanyId, o.DocumentStatus, o.ModuleType, o.DocumentDate)).ToList();
                if (query.Status == DocumentStatusType.Accepted)
                    documents.ForEach(o => { o.HandedOut = true; o.DocumentStatus = DocumentStatusType.IsTransferingFailed; });
                return Ok(documents.Cast<OperatingLedgerDocumentModel>().ToList());
            }
        });
        app.MapPost("/accountingCompanyDocumentStatus", (List<AccountingUpdateDocumentStatusModel> updates) =>
            SetStatuses(state.AccountingDocuments, o => o.Id, updates, (document, update) =>
                (document.DocumentStatus, document.RefReceiptId, document.RefReceiptNumber, document.ErrorMessage) = (update.DocumentStatus, update.RefReceiptId, update.RefReceiptNumber, update.ErrorMessage)));
        app.MapPost("/operatingLedgerDocumentStatus", (List<AccountingUpdateDocumentStatusModel> updates) =>
            SetStatuses(state.OperatingLedgerDocuments, o => o.Id, updates, (document, update) =>
                (document.DocumentStatus, document.RefReceiptId, document.RefReceiptNumber) = (update.DocumentStatus, update.RefReceiptId, update.RefReceiptNumber)));
        app.MapGet("/accountingCompanyAccount", (int UserAccountingCompanyId) =>
        {
            lock (state) return Ok(state.AccountsToCreate.Where(o => o.UserAccountingCompanyId == UserAccountingCompanyId).Cast<CompanyCreateAccountModel>().ToList());
        });

        app.MapGet("/connectorAction", (int ConnectorActionId) =>
        {
            lock (state)
            {
                var action = state.Actions.FirstOrDefault(o => o.Id == ConnectorActionId && !o.Received);
                if (action == null)
                    return Fail<string>("İşlem bulunamadı");
                action.Received = true;
                return Ok("ok");
            }
        });

        app.MapGet("/downloadConnector", () => Zip("connector"));
        app.MapGet("/downloadUpdater", () => Zip("updater"));
        app.MapGet("/downloadClient", (int ClientType) => Zip("client-" + ClientType));
        app.MapGet("/connectorMigration", (string? windows, string? machineName, string[]? connectorIds) =>
        {
            var msi = new FileInfo(Path.Combine(packages, "migration.msi"));
            if (!msi.Exists)
                return Ok(new ConnectorMigrationInfoModel { Eligible = false, Message = "Geçiş paketi bulunmuyor" });
            using var stream = msi.OpenRead();
            return Ok(new ConnectorMigrationInfoModel { Eligible = true, MsiSize = msi.Length, MsiSha256 = Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant() });
        });
        app.MapGet("/connectorMigration/msi", () => Results.File(Path.Combine(packages, "migration.msi"), "application/octet-stream"));

        app.MapHub<ZirveHub>("/hubs/zirve");

        // The portal's side: queue an action for the connectors, and read everything the server holds.
        app.MapPost("/portal/action", async (QueuedAction request) =>
        {
            QueuedAction action;
            lock (state)
            {
                action = new QueuedAction { Id = state.Actions.Count + 1, Action = request.Action, Parameters = request.Parameters, ConnectorId = request.ConnectorId };
                state.Actions.Add(action);
            }
            await hub.Clients.All.Run(action.Action!, action.Parameters!, action.Id);
            return action;
        });
        app.MapGet("/portal/state", () =>
        {
            lock (state) return Results.Text(JsonSerializer.Serialize(state, JsonSerializerOptions.Web), "application/json");
        });

        ((IApplicationBuilder)app).Properties["state"] = state;
        return app;
    }

    public static PortalState State(this WebApplication app) => (PortalState)((IApplicationBuilder)app).Properties["state"]!;
}
