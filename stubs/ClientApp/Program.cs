// Stand-in of the client program (NorraRen.SMM.Connector.Apps.ClientApp.exe) that the setup program starts
// from the connector folder: it writes a line to its log when it starts.
using NorraRen.SMM.Connector.Core.Core;

using var logger = (Serilog.Core.Logger)LoggingProvider.GetLogger("ClientApp");
logger.Information("İşteÇözüm Connector istemcisi başlatıldı: {Path}", Environment.GetCommandLineArgs()[0]);
