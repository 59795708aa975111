/*
 * Base for periodic background services. ExecuteAsync calls the subclass's DoWork in a loop and
 * delays after each pass, so passes start about ServicePeriod apart. A failure in DoWork is logged
 * under the concrete type name and the loop goes on. The deadline is taken before DoWork runs, so
 * work that lasts longer than the period gets no delay and the next pass starts at once.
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
    protected abstract Task DoWork(CancellationToken cancellationToken);
    private string OperationName { get; }
    private string OperationDescription { get; }
    public IServiceProvider Services { get; }

    protected WorkerBase(IServiceProvider services)
    {

        Services = services;
        OperationName = GetType().Name;
        OperationDescription = $"Service Worker for {GetType().Name}";
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            DateTime operationStartedDateTime = DateTime.Now;
            DateTime operationShouldEndDateTime = operationStartedDateTime.AddMilliseconds(ServicePeriod.TotalMilliseconds);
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
                TimeSpan waitfor = (operationShouldEndDateTime - DateTime.Now);
                if (waitfor.TotalMilliseconds > 0)
                {
                    // If cancellation comes during this wait, the exception leaves the finally
                    // block and ends the loop.
                    await Task.Delay(waitfor, stoppingToken);
                }

            }

        }
    }
}
