/*
 * Drives a one-shot install on a worker thread. It creates the application folders, downloads two
 * zip packages and extracts them into the connector and updater folders, registers a logon task,
 * then launches the connector. Each step is reported both through the OnUpdateProgress event and
 * the logger. Callers subscribe to the three events before calling Start. Handlers run on the
 * worker thread, so UI listeners must marshal back to the UI thread themselves.
 */
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.Helpers;

namespace NorraRen.SMM.Connector.Apps.SetupApp;

public class ApplicationInstallManager
{
    public ApplicationInstallManager(CancellationToken cancellationToken)
    {
        this.cancellationToken = cancellationToken;
    }
    
    public void UpdateFinished()
    {
        this.OnUpdateFinished?.Invoke();
    }

    public void UpdateCompleted()
    {
        this.OnUpdateCompleted?.Invoke();
    }

    public void UpdateProgress(string message)
    {
        this.OnUpdateProgress?.Invoke(message);
    }
    

    public event OnUpdateProgressEventHandler OnUpdateProgress;
    public event OnUpdateCompletedEventHandler OnUpdateCompleted;
    public event OnUpdateFinishedEventHandler OnUpdateFinished;

    /// <summary>
    /// The returned task is discarded, so the catch block inside Run is the only place failures
    /// surface.
    /// </summary>
    public void Start()
    {
        Task.Run(() => this.Run());
    }

    public async Task Run()
    {
        try
        {
            this.UpdateProgress("Kurulum başlıyor");
            Program.Logger.Information("Kurulum başlıyor");
            
            this.UpdateProgress("Gerekli klasörler oluşturuluyor");
            Program.Logger.Information("Gerekli klasörler oluşturuluyor");
            // The folders must exist before the extractions below write into them.
            ApplicationDirectories.CreateApplicationDirectories();
            
            this.UpdateProgress("Gerekli dosyalar indiriliyor");
            Program.Logger.Information("Gerekli dosyalar indiriliyor");
            // Values from the app config take precedence, and the literals are used only when a
            // key is absent.
            var baseUrl = System.Configuration.ConfigurationManager.AppSettings["ApiUrl"] ?? "https://api.connector.example/";
            var downloadUrl = System.Configuration.ConfigurationManager.AppSettings["DownloadApiUrl"] ?? "https://download.connector.example/";
            var client = new AlleNixApiClient(baseUrl, downloadUrl);
            ZipHelper.ExtractZipToDirectory(client.DownloadConnector(), ApplicationDirectories.GetConnectorFolder());
            ZipHelper.ExtractZipToDirectory(client.DownloadUpdater(), ApplicationDirectories.GetUpdaterFolder());

            this.UpdateProgress("Başlangıç ayarları yapılıyor");
            Program.Logger.Information("Başlangıç ayarları yapılıyor");
            TaskSchedulerHelper.RegisterApplicationOnStartup();
            
            this.UpdateProgress("Uygulama başlatılıyor");
            Program.Logger.Information("Uygulama başlatılıyor");
            using System.Diagnostics.Process p = new();
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = ApplicationDirectories.GetConnectorPath();
            p.StartInfo.WorkingDirectory = ApplicationDirectories.GetConnectorFolder();
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            p.Start();
            
            
            this.UpdateProgress("Kurulum başarıyla tamamlandı");
            Program.Logger.Information("Kurulum başarıyla tamamlandı");
            // Reached only if every step succeeded; any exception skips this and goes to the
            // catch.
            this.UpdateCompleted();
        }
        catch (Exception exception)
        {
            Program.Logger.Error("Kurulum tamamlanamadı!");
            Program.Logger.Error(exception.Message);
            Program.Logger.Error(exception.StackTrace);
            // The failure text is pushed to listeners one piece at a time, so the UI shows the
            // message and stack trace without anyone opening a log file.
            this.UpdateProgress("Kurulum tamamlanamadı!");
            this.UpdateProgress(exception.Message);
            this.UpdateProgress(exception.StackTrace);
        }
        finally
        {
            // Raised after both success and failure, so listeners can always reset their state.
            this.UpdateFinished();
        }
    }
    
    private readonly CancellationToken cancellationToken;
}
