/*
 * Creates a Serilog logger that writes Information and above to a text file named after the app in
 * the log folder, and keeps Microsoft sources at Error only. Files never roll by time, only on
 * reaching the size limit, and at most 31 are kept.
 */
using Serilog;
using Serilog.Events;
using System;

namespace NorraRen.SMM.Connector.Core.Core;

public static class LoggingProvider
{
    public static ILogger GetLogger(string appName)
    {
        var logger = new LoggerConfiguration()
               .MinimumLevel.Information() // Genel log seviyesini ayarlama
               .MinimumLevel.Override("Microsoft", LogEventLevel.Error) // İstenmeyen Microsoft loglarını filtreleme
               .Enrich.FromLogContext()
               .WriteTo.File(
                  ApplicationDirectories.GetLogFolder() + "\\" + appName + ".txt",
                   rollingInterval: RollingInterval.Infinite,
                   retainedFileCountLimit: 31,
                   fileSizeLimitBytes: 104857600L,
                   rollOnFileSizeLimit: true,
                   outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
               .CreateLogger();



        return logger;
    }


}
