/*
 * Base for hosted background services that run DoWork in a loop until the host stops, aiming to
 * start one pass per ServicePeriod. Each pass's start time fixes its target end. After the work
 * finishes, even if it threw, the loop waits only for the time left. A pass that runs past the
 * period therefore starts the next one at once.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NorraRen.SMM.Connector.Core.Core;

public abstract class WorkerBase : BackgroundService
{
    public abstract TimeSpan ServicePeriod { get; }
    private string OperationName { get; }
    private string OperationDescription { get; }
    public IServiceProvider Services { get; }

    protected WorkerBase(IServiceProvider services)
    {
        Services = services;

        OperationName = this.GetType().Name;
        OperationDescription = "Service Worker for " + this.GetType().Name;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            DateTime operationStartedDateTime = DateTime.Now;

            DateTime operationShouldEndDateTime = operationStartedDateTime.AddMilliseconds(ServicePeriod.TotalMilliseconds);

            // An exception from DoWork is logged and ends only the current pass; the loop goes on.
            try
            {
                await DoWork(stoppingToken);
            }
            catch (Exception ex)
            {
                Services.GetRequiredService<ILoggerFactory>().CreateLogger(OperationName).LogError(ex, OperationDescription + " failed");
            }
            finally
            {
                // With a 60 s period, a 45 s pass leaves a 15 s wait; a 70 s pass gives −10 s and
                // no wait.
                TimeSpan operationDuration = operationShouldEndDateTime - DateTime.Now;
                if (operationDuration.TotalMilliseconds > 0)
                {
                    // If the stop token fires during this wait, Task.Delay throws, and that ends
                    // the loop.
                    await Task.Delay(operationDuration, stoppingToken);
                }
            }
        }
    }
    protected abstract Task DoWork(CancellationToken cancellationToken);
}
