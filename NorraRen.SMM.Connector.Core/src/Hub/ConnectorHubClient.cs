/*
 * Hosted service that keeps a SignalR connection to the API's hubs/zirve endpoint, authenticated
 * with the current worker's access token. It turns incoming Run messages into queued
 * ConnectorAppAction rows, storing each one only after the API confirms receipt with ok. The
 * static IsConnectedState flag reports the connection state and is updated by the start, reconnect
 * and close handlers. Automatic reconnects follow InfiniteRetryPolicy, and a closed connection is
 * restarted every 15 seconds until StopAsync sets _stopping.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace NorraRen.SMM.Connector.Core.Hub;

public class ConnectorHubClient : IHostedService
{
    private readonly ILogger<ConnectorHubClient> _logger;
    private HubConnection _connection;
    private IDbContextFactory<ConnectorAppDbContext> _dbContextFactory;
    private volatile bool _stopping;
    /// <summary>
    /// Static and volatile, so other code can read the connection status without a reference to
    /// this instance. Every instance shares this one flag.
    /// </summary>
    public static volatile bool IsConnectedState;

    public ConnectorHubClient(
        ILogger<ConnectorHubClient> logger,
        IDbContextFactory<ConnectorAppDbContext> dbContextFactory,
        WorkerProvider workerProvider)
    {
        _logger = logger;
        _dbContextFactory = dbContextFactory;

        // SignalR'ın ve Task'ların Thread havuzunu boğmaması için minimum thread sayısını artırıyoruz.
        ThreadPool.GetMinThreads(out int workerThreads, out int completionPortThreads);
        // This only raises the pool minimums and never lowers them. For example, minimums of 8 and
        // 1000 become 32 and 1000.
        if (workerThreads < 32 || completionPortThreads < 32)
        {
            ThreadPool.SetMinThreads(Math.Max(workerThreads, 32), Math.Max(completionPortThreads, 32));
        }

        // The URL is fixed here and expects a ConnectorParameters row to exist. The token lambda
        // reads AccessToken from the same worker object each time it connects.
        using var dbContext = _dbContextFactory.CreateDbContext();
        var connectorParameters = dbContext.ConnectorParameters.FirstOrDefault();
        var currentWorker = workerProvider.GetCurrentWorker();

        // ApiUrl must end with a slash, as the seeded default does, for this concatenation to form
        // a valid hub path.
        _connection = new HubConnectionBuilder()
            .WithUrl(connectorParameters.ApiUrl + "hubs/zirve", options => { options.AccessTokenProvider = () => Task.FromResult(currentWorker.AccessToken); })
            .WithAutomaticReconnect(new InfiniteRetryPolicy())
            .Build();

        // A server timeout of 2 minutes against a 15-second keep-alive lets several missed pings
        // pass before the connection is dropped.
        _connection.ServerTimeout = TimeSpan.FromMinutes(2);
        _connection.KeepAliveInterval = TimeSpan.FromSeconds(15);
        _connection.HandshakeTimeout = TimeSpan.FromSeconds(30);

        // Closed fires when the connection ends without being reconnected. This loop then retries
        // every 15 seconds until a start succeeds or _stopping is set.
        _connection.Closed += async (ex) =>
        {
            IsConnectedState = false;
            _logger.LogError("Hub connection closed -> " + ex?.Message);
            while (!_stopping)
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(15));
                    await _connection.StartAsync();
                    IsConnectedState = true;
                    _logger.LogInformation("Hub connection restarted after close");
                    break;
                }
                catch (Exception exception)
                {
                    _logger.LogError("Hub restart failed -> " + exception.Message);
                }
            }
        };

        _connection.Reconnecting += (ex) =>
        {
            IsConnectedState = false;
            _logger.LogInformation("Reconnecting to Hub -> " + ex?.Message);
            return Task.CompletedTask;
        };

        _connection.Reconnected += (message) =>
        {
            IsConnectedState = true;
            _logger.LogInformation("Hub Reconnected -> " + message);
            return Task.CompletedTask;
        };

        // Task.Run keeps the HTTP acknowledgement and the database write off the SignalR receive
        // loop. Errors in that work are only logged.
        _connection.On<string, string, int>(
            "Run",
            (action, parameters, actionId) =>
            {
                // Mesaj işleme zincirini (PollingService gibi) SignalR receive döngüsünden koparıyoruz.
                Task.Run(() =>
                {
                    try
                    {
                        _logger.LogInformation($"Message from Hub -> Run Action= {action} Parameters={parameters}, Id={actionId}");
                        var allenixapi = new AlleNixApiClient(true);
                        allenixapi.SetAccessToken(currentWorker.AccessToken);
                        // The action is stored only when the API confirms receipt with ok. Any
                        // other answer drops the message without storing it.
                        var setActionReceived = allenixapi.SetActionReceived(actionId);
                        if (setActionReceived.IsSuccess && setActionReceived.Data == "ok")
                        {
                            using var _db = _dbContextFactory.CreateDbContext();
                            // The row is due at once, by local time, with a RunCount of 0.
                            _db.ConnectorAppAction.Add(new ConnectorAppAction()
                            {
                                ConnectorWorkerId = currentWorker.Id,
                                Action = action,
                                Arguments = parameters,
                                PlannedRunTime = DateTime.Now,
                                RunCount = 0,
                            });
                            _db.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError($"Run action işlenemedi -> " + ex.Message);
                    }
                });
            });
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Retries every second until the first connection succeeds. Once the token is cancelled,
        // Task.Delay throws, and that exception ends the loop by propagating.
        while (true)
        {
            try
            {
                await _connection.StartAsync(cancellationToken);
                IsConnectedState = true;
                _logger.LogInformation($"Hub Started");
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError("Hub Connection lost -> " + ex.Message);
                _logger.LogError("Hub Connection lost -> " + ex.StackTrace);
                await Task.Delay(1000, cancellationToken);
            }
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // The flag is set before disposing, so the Closed handler's loop stops instead of
        // restarting the connection.
        _stopping = true;
        await _connection.DisposeAsync();
    }
}
