/*
 * Hosted service that keeps a SignalR connection to a hub under the configured API URL and
 * authenticates with the current worker's access token. The constructor builds the connection with
 * a fixed retry schedule and logs close and reconnect events. Each "Run" message is confirmed to
 * the API by its id. Only on an "ok" reply is it saved as an action planned for now with zero
 * runs. StartAsync retries until connected, and StopAsync disposes the connection.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRen.SMM.Connector.Core.Hub;

 public class ConnectorHubClient : IHostedService
{
    private readonly ILogger<ConnectorHubClient> _logger;
    private HubConnection? _connection;
    private readonly IDbContextFactory<ConnectorAppDbContext> _dbContextFactory; 
    public ConnectorHubClient(
       
        ILogger<ConnectorHubClient> logger,
        IDbContextFactory<ConnectorAppDbContext> dbContextFactory,

        WorkerProvider workerProvider)
    {
        _logger = logger;
        _dbContextFactory = dbContextFactory;
        // This context only reads the parameters; each "Run" message adds its action through a
        // context of its own, so one failed save does not stay tracked for the next.
        using var _dbContext = dbContextFactory.CreateDbContext();
        var ConnectorParameters = _dbContext.ConnectorParameters.FirstOrDefault();
        var currentWorker = workerProvider.GetCurrentWorker();
        _connection = new HubConnectionBuilder()
            .WithUrl(ConnectorParameters.ApiUrl + "hubs/zirve", options =>
            {
                // The provider returns the token of the worker record fetched once above, so a
                // token changed later in the database is not seen by this connection.
                options.AccessTokenProvider = () =>
                {
                    return Task.FromResult(currentWorker.AccessToken);
                };
                
            })
            .WithAutomaticReconnect(new TimeSpan[] { 
                TimeSpan.FromSeconds(1),
                TimeSpan.FromSeconds(10),
                TimeSpan.FromSeconds(30),
                TimeSpan.FromMinutes(1),
                TimeSpan.FromMinutes(2),
                TimeSpan.FromMinutes(5),
                TimeSpan.FromMinutes(10),
                TimeSpan.FromMinutes(15),
                TimeSpan.FromMinutes(15),
                TimeSpan.FromMinutes(15),
                TimeSpan.FromMinutes(15),
                TimeSpan.FromMinutes(15),
                
            })
            .Build();

        // Logs the close reason; ex is null when the connection closed without an error.
        _connection.Closed += async (ex) =>
        {
            _logger.LogError($"Hub connection closed -> {ex?.Message}");

        };

        _connection.Reconnecting += (ex) =>
        {

            _logger.LogInformation($"Reconnecting to Hub -> {ex?.Message}");
            return Task.CompletedTask;
        };
        _connection.Reconnected += (message) =>
        {
            _logger.LogInformation($"Hub Reconnected -> {message}");

            return Task.CompletedTask;
        };
        // The arguments are the action name, its argument string and an id. The id is sent back
        // through SetActionReceived before anything is stored, and a failed or non-ok reply drops
        // the message unsaved.
        _connection.On<string,string,int>("Run", (o1,o2,id ) =>
        {
            _logger.LogInformation($"Message from Hub -> Run Action= {o1} Parameters={o2}, Id={id}");
            AlleNixApiClient alleNixApiClient = new AlleNixApiClient(true);
            alleNixApiClient.SetAccessToken(currentWorker.AccessToken);
            var setActionResult = alleNixApiClient.SetActionReceived(id);
            if (setActionResult.IsSuccess==true && setActionResult.Data=="ok")
            {
                using var db = _dbContextFactory.CreateDbContext();
                db.ConnectorAppAction.Add(new()
                {
                    ConnectorWorkerId = currentWorker.Id,
                    Action = o1,
                    Arguments = o2,
                    PlannedRunTime = DateTime.Now,
                    RunCount = 0,
                });
                db.SaveChanges();
            }
        });
    }
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Retries once per second until connected; a cancelled token makes Task.Delay throw, which
        // is the only way out without a connection.
        while (true)
        {
            try
            {
                await _connection.StartAsync(cancellationToken);
                _logger.LogInformation("Hub Started");
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Hub Connection lost -> {ex.Message}");
                _logger.LogError($"Hub Connection lost -> {ex.StackTrace}");
                await Task.Delay(1000, cancellationToken);
            }
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Disposing stops and releases the connection, and it cannot be started again afterwards.
        await _connection.DisposeAsync();
    }
}
