/*
 * Builds a new Serilog logger on each call. It writes to a file named after the app in the log
 * folder and also to RemoteLogBufferSink.
 */
using Serilog;
using Serilog.Sinks.File;

namespace NorraRen.SMM.Connector.Core.Core;

public static class LoggingProvider
{
    public static ILogger GetLogger(string appName)
    {
        return new LoggerConfiguration()
            .MinimumLevel.Information()
            .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Error)
            .Enrich.FromLogContext()
            .WriteTo.File(Path.Combine(ApplicationDirectories.GetLogFolder(), $"{appName}.txt"), outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", fileSizeLimitBytes: 20 * 1024 * 1024, rollOnFileSizeLimit: true, retainedFileCountLimit: 10)
            .WriteTo.Sink(new RemoteLogBufferSink())
           .CreateLogger();
    }
}
