/*
 * Writes the given portal data, or an empty PortalState, to a temp JSON file and creates an empty
 * packages folder beside it. It then starts ConnectorApiServer on port 0 so the OS picks a free
 * loopback port. The bound address is read back from the server features and given a trailing
 * slash, so it works as a base URL. Tests copy builds into Packages and read or seed State.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using NorraRen.SMM.Connector.Stubs.ConnectorApi;

namespace NorraRen.SMM.Connector.Tests;

/// <summary>
/// Starts the stand-in connector API server on a free loopback port with the given portal data.
/// </summary>
public sealed class StubServer : IAsyncDisposable
{
    public WebApplication App { get; }
    public string Url { get; }
    public string Packages { get; }
    public PortalState State => App.State();

    private StubServer(WebApplication app, string url, string packages) => (App, Url, Packages) = (app, url, packages);

    public static async Task<StubServer> StartAsync(PortalState? data = null)
    {
        var folder = Directory.CreateTempSubdirectory("stub").FullName;
        var dataFile = Path.Combine(folder, "portal.json");
        File.WriteAllText(dataFile, JsonSerializer.Serialize(data ?? new PortalState(), JsonSerializerOptions.Web));
        var packages = Path.Combine(folder, "packages");
        Directory.CreateDirectory(packages);
        var app = ConnectorApiServer.Create(["--urls", "http://127.0.0.1:0", "--data", dataFile, "--packages", packages, "--Logging:LogLevel:Default=Warning"]);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new StubServer(app, address + "/", packages);
    }

    /// <summary>
    /// Returns a new instance on every read. Its username and password are the ones WorkerRun logs
    /// in with.
    /// </summary>
    public static PortalUser User => new() { Id = 1, Username = "demo", Password = "demo123", Name = "Demo Mali Müşavir", Mail = "demo@example.com", DealerName = "Bayi", ClientApplicationType = Model.ClientApplicationType.Orka };

    public async ValueTask DisposeAsync() => await App.DisposeAsync();
}
