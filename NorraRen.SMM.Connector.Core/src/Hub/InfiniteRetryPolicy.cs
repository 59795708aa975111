/*
 * SignalR reconnect schedule that waits 1, 10, then 30 seconds, and one minute before each later
 * attempt. It never returns null, so reconnecting never gives up.
 */
using Microsoft.AspNetCore.SignalR.Client;

namespace NorraRen.SMM.Connector.Core.Hub;

public class InfiniteRetryPolicy : IRetryPolicy
{
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
    {
        return retryContext.PreviousRetryCount switch
        {
            0 => TimeSpan.FromSeconds(1),
            1 => TimeSpan.FromSeconds(10),
            2 => TimeSpan.FromSeconds(30),
            _ => TimeSpan.FromMinutes(1),
        };
    }
}
