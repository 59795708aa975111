// Stand-in of the updater program (NorraRen.SMM.Connector.Apps.UpdaterApp.exe) in the updater package: it
// writes a line to its log when it starts.
using NorraRen.SMM.Connector.Core.Core;

using var logger = (Serilog.Core.Logger)LoggingProvider.GetLogger("UpdaterApp");
logger.Information("İşteÇözüm Connector güncelleyicisi başlatıldı: {Path}", Environment.GetCommandLineArgs()[0]);
