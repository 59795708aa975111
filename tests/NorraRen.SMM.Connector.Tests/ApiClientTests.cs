using System.IO.Compression;
using System.Security.Cryptography;
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Model;
using NorraRen.SMM.Connector.Stubs.ConnectorApi;

namespace NorraRen.SMM.Connector.Tests;

// Jobs 10-15: the library calls of AlleNixApiClient and the helpers around them, against the stand-in server.
public class ApiClientTests
{
    /// <summary>
    /// Signs in with the demo credentials that StubServer.User accepts; the server is returned
    /// undisposed, so each caller wraps it in await using.
    /// </summary>
    private static async Task<(StubServer, AlleNixApiClient)> SignedInAsync()
    {
        var server = await StubServer.StartAsync(new PortalState { Users = [StubServer.User] });
        var client = new AlleNixApiClient(server.Url, server.Url);
        client.SetAccessToken(client.GetAccessToken(new ConnectorLoginRequestModel { Username = "demo", Password = "demo123" }).Data!);
        return (server, client);
    }

    [Fact]
    public async Task SignIn_UserInfo_AndTokenCheck()
    {
        await using var server = await StubServer.StartAsync(new PortalState { Users = [StubServer.User] });
        var client = new AlleNixApiClient(server.Url, server.Url);

        var token = client.GetAccessToken(new ConnectorLoginRequestModel { Username = "demo", Password = "demo123" });
        Assert.True(token.IsSuccess);
        client.SetAccessToken(token.Data!);
        // ValidateAccessToken answers with the name of the user the token belongs to.
        Assert.Equal("demo", client.ValidateAccessToken().Data);
        var user = client.GetUserInfo().Data!;
        Assert.Equal(("Demo Mali Müşavir", ClientApplicationType.Orka), (user.Name, user.ClientApplicationType));

        // A wrong password gives a failed call with an error text, not an unauthorized one; only a
        // token the server does not know sets IsUnauthorized.
        var wrong = client.GetAccessToken(new ConnectorLoginRequestModel { Username = "demo", Password = "yanlış" });
        Assert.False(wrong.IsSuccess);
        Assert.False(wrong.IsUnauthorized);
        Assert.Contains("hatalı", wrong.ErrorMessage);

        // A second client with a token the server never issued tests the refusal path apart from
        // the signed-in client.
        var stranger = new AlleNixApiClient(server.Url, server.Url);
        stranger.SetAccessToken("bilinmeyen");
        var refused = stranger.GetUserInfo();
        Assert.True(refused.IsUnauthorized);
        Assert.False(refused.IsSuccess);

        // A second token on the same client replaces the first.
        stranger.SetAccessToken(token.Data!);
        Assert.Equal("demo", stranger.ValidateAccessToken().Data);
    }

    [Fact]
    public void UnreachableServer_GivesStatusZeroAndTheRoute()
    {
        // With no HTTP answer at all, the client reports Status=0 and the relative route it
        // called, and the exact message text is pinned here.
        var client = new AlleNixApiClient("http://127.0.0.1:9/", "http://127.0.0.1:9/");
        var result = client.GetAccessToken(new ConnectorLoginRequestModel { Username = "demo", Password = "demo123" });
        Assert.False(result.IsSuccess);
        Assert.Equal("Sunucuyla bağlantı kurulamadı! Status=0 Url=token", result.ErrorMessage);
    }

    [Fact]
    public async Task Registration_Info_HeartBeats_AndDelete()
    {
        var (server, client) = await SignedInAsync();
        await using var _ = server;
        Directory.CreateDirectory(Path.Combine(server.Packages, "connector"));
        File.Copy(typeof(AlleNixApiClient).Assembly.Location, Path.Combine(server.Packages, "connector", "NorraRen.SMM.Connector.Apps.ClientApp.exe"));

        // A heartbeat from an id the server has not registered fails with this message, so
        // registration has to come first.
        Assert.Equal("Connector bulunamadı", client.ConnectorClientHeartBeat("c1", "1.0", "2.0").ErrorMessage);
        var registered = client.GetConnectorClientInfo(new ConnectorClientInfoRequestModel { ConnectorId = "c1", ApplicationType = ClientApplicationType.Zirve, ClientVersion = "2.0", WorkerVersion = "1.0" });
        Assert.Equal(("c1", ClientApplicationType.Zirve), (registered.Data!.ConnectorId, registered.Data.ApplicationType));
        Assert.Equal("1.0.0.0", client.GetConnectorInfo().Data!.CurrentConnectorVersion);
        // A heartbeat after registration overwrites the worker version stored at registration, so
        // 1.0 becomes 1.1.
        Assert.Equal("ok", client.ConnectorClientHeartBeat("c1", "1.1", "2.0").Data);
        Assert.Equal("1.1", server.State.Connectors["c1"].WorkerVersion);

        // The accountant name comes from the signed-in user, and the client version is echoed from
        // the request.
        var info = client.GetClientInfo(new ConnectorInfoRequestModel { ConnectorId = "c1", ApplicationVersion = "3.0" }).Data!;
        Assert.Equal(("Demo Mali Müşavir", "3.0", "1.0.0.0", true), (info.AccountantName, info.ClientApplicationVersion, info.ConnectorApplicationVersion, info.IsConnected));
        Assert.Equal("ok", client.ClientHeartBeat("c1", "3.0").Data);
        Assert.Equal("3.0", server.State.ClientHeartBeats["c1"]);

        // Deleting cannot be repeated: once c1 is gone, both its heartbeat and a second delete
        // fail.
        Assert.True(client.DeleteConnectorClient("c1").IsSuccess);
        Assert.False(client.ConnectorClientHeartBeat("c1", "1.1", "2.0").IsSuccess);
        Assert.False(client.DeleteConnectorClient("c1").IsSuccess);
    }

    [Fact]
    public async Task Downloads_Extract_Deploy_AndVersions()
    {
        var (server, client) = await SignedInAsync();
        await using var _ = server;
        // The connector download is served from the connector folder, and the test expects the
        // Orka client to come from client-3.
        Directory.CreateDirectory(Path.Combine(server.Packages, "connector"));
        File.WriteAllText(Path.Combine(server.Packages, "connector", "app.exe"), "yeni");
        Directory.CreateDirectory(Path.Combine(server.Packages, "client-3"));
        File.WriteAllText(Path.Combine(server.Packages, "client-3", "orka.txt"), "orka");

        var target = Path.Combine(ApplicationDirectories.GetTmpFolder(), "deploy-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(target);
        // An older app.exe already in the target shows that extraction overwrites files that
        // exist.
        File.WriteAllText(Path.Combine(target, "app.exe"), "eski");
        ZipHelper.ExtractZipToDirectory(client.DownloadConnector(), target);
        Assert.Equal("yeni", File.ReadAllText(Path.Combine(target, "app.exe")));
        // The zip holds exactly one entry, named relative to the package folder with no folder
        // prefix.
        using (var zip = new ZipArchive(new MemoryStream(client.DownloadClient(ClientApplicationType.Orka))))
            Assert.Equal("orka.txt", zip.Entries.Single().FullName);

        // Changing the package file makes the next download carry new content, which tells the
        // swapped state and the rolled-back state apart.
        File.WriteAllText(Path.Combine(server.Packages, "connector", "app.exe"), "daha yeni");
        var package = client.DownloadConnector();
        // Stage checks that the named file is in the package and throws InvalidDataException when
        // it is missing.
        Assert.Throws<InvalidDataException>(() => FolderDeployHelper.Stage(package, target, "eksik.exe"));
        // Stage followed by Swap makes the staged package live; Rollback afterwards brings back
        // the contents from before the swap, yeni rather than daha yeni.
        FolderDeployHelper.Stage(package, target, "app.exe");
        FolderDeployHelper.Swap(target);
        Assert.Equal("daha yeni", File.ReadAllText(Path.Combine(target, "app.exe")));
        FolderDeployHelper.Rollback(target);
        Assert.Equal("yeni", File.ReadAllText(Path.Combine(target, "app.exe")));
        // After a rollback, these two calls are expected to leave no target.failed folder behind.
        FolderDeployHelper.RemoveSideFolders(target);
        FolderDeployHelper.CleanStaging(target);
        Assert.False(Directory.Exists(target + ".failed"));

        // IsVersionGreater is true when the second version is higher, comparing parts as numbers:
        // 10 beats 9 even though 1.10 sorts first as text. 1.2 is not taken as higher than 1.2.0,
        // and an empty version is lower than 0.1.
        Assert.True(VersionHelper.IsVersionGreater("1.9", "1.10"));
        Assert.False(VersionHelper.IsVersionGreater("1.2.0", "1.2"));
        Assert.False(VersionHelper.IsVersionGreater("1.10", "1.9"));
        Assert.True(VersionHelper.IsVersionGreater("", "0.1"));
    }

    [Fact]
    public async Task MigrationInfo_AndMsiDownload()
    {
        var (server, client) = await SignedInAsync();
        await using var _ = server;
        // Without migration.msi in the packages folder, the server reports the machine as not
        // eligible.
        Assert.False(client.GetMigrationInfo("Windows 10", "PC", ["c1"]).Data!.Eligible);

        var msi = RandomNumberGenerator.GetBytes(70_000);
        File.WriteAllBytes(Path.Combine(server.Packages, "migration.msi"), msi);
        // Once the file exists, MsiSize is its byte count and MsiSha256 its SHA-256, which the
        // downloaded copy must match as lowercase hex.
        var info = client.GetMigrationInfo("Windows 10", "PC", ["c1", "c2"]).Data!;
        Assert.True(info.Eligible);
        Assert.Equal(msi.Length, info.MsiSize);

        var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".msi");
        client.DownloadMigrationMsi(target);
        Assert.Equal(info.MsiSha256, Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(target))).ToLowerInvariant());
        File.Delete(target);
    }

    [Fact]
    public async Task LogTail_OfTheWorkersNewestLog_IsUploaded()
    {
        var (server, client) = await SignedInAsync();
        await using var _ = server;
        var logFolder = ApplicationDirectories.GetLogFolder();
        Directory.CreateDirectory(logFolder);
        // A unique service id keeps these log files apart from any others in the shared log
        // folder.
        var serviceId = "svc" + Guid.NewGuid().ToString("N");
        var older = Path.Combine(logFolder, serviceId + "_eski.txt");
        File.WriteAllText(older, "eski");
        // The older file is dated an hour back, so serviceId.txt is the newest-written file and
        // the one that is tailed.
        File.SetLastWriteTime(older, DateTime.Now.AddHours(-1));
        File.WriteAllText(Path.Combine(logFolder, serviceId + ".txt"), "satır bir\nsatır iki\nsatır üç\n");

        // A tail of 14 reaches past the last line into the one before it, yet only the complete
        // line satır üç comes back, so a partial first line is dropped.
        var (fileName, content) = LogArchiveHelper.GetLogTail(14, serviceId);
        Assert.Equal(serviceId + ".txt", fileName);
        Assert.Equal("satır üç\n", content);
        // For a service with no log, the name is log_bulunamadi.txt and the text lists the files
        // that are in the folder.
        var (missingName, listing) = LogArchiveHelper.GetLogTail(100, "yok-" + serviceId);
        Assert.Equal("log_bulunamadi.txt", missingName);
        Assert.Contains(serviceId + ".txt", listing);

        Assert.True(client.UploadConnectorLogText(fileName, content).IsSuccess);
        // Received holds each uploaded body under its route, with camelCase property names.
        Assert.Equal("satır üç\n", server.State.Received["connectorLogArchive"].Single().GetProperty("text").GetString());
        foreach (var file in Directory.GetFiles(logFolder, serviceId + "*")) File.Delete(file);
    }

    [Fact]
    public async Task Notification_AndLucaSession_ReachTheServer()
    {
        var (server, client) = await SignedInAsync();
        await using var _ = server;
        Assert.True(client.SendNotification(new ConnectorNotificationRequestModel { NotificationType = ConnectorNotificationType.Warning, Message = "Uyarı" }).IsSuccess);
        Assert.True(client.CreateLucaSession(new ConnectorActionLucaSessionModel { Session = "s1", TimeStamp = "t", ApplicationKey = "k" }).IsSuccess);
        // The notification type travels as a number, with Warning arriving as 1.
        Assert.Equal(1, server.State.Received["connectorNotification"].Single().GetProperty("notificationType").GetInt32());
        Assert.Equal("s1", server.State.Received["lucaSession"].Single().GetProperty("session").GetString());
    }
}
