/*
 * Runs the built setup program end to end on Linux. RunSetup copies its build into a temp folder,
 * points both server addresses in its exe.config at the given URL and clears the setup log. It
 * then starts Mono inside a virtual X display, where a bash script finds the window with xdotool
 * and clicks it. One test clicks once against a StubServer holding client and updater builds, then
 * checks the installed files, the task file and both logs. The other points at a refused port and
 * checks that two presses each start and fail. Both share fixed folders on disk, so they reset
 * them first.
 */
using System.Diagnostics;

namespace NorraRen.SMM.Connector.Tests;

// Job 1: the setup program (net48) under Mono and Xvfb, its "Başla" button pressed through xdotool.
public class SetupTests
{
    private static readonly string Root = FindRoot(AppContext.BaseDirectory);
    private const string SetupLog = "/İşteÇözüm/Log/SetupApp.txt";

    /// <summary>
    /// Walks up from the test output folder until it finds one holding the solution file. The
    /// trailing slash is trimmed so GetDirectoryName returns the parent rather than the same
    /// folder.
    /// </summary>
    private static string FindRoot(string folder) =>
        File.Exists(Path.Combine(folder, "NorraRen.SMM.Connector.sln")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/'))!);

    /// <summary>
    /// Copies only the top-level files and overwrites any that already exist; subfolders are not
    /// copied.
    /// </summary>
    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
    }

    /// <summary>
    /// Copies the built setup program, points its exe.config at the given server, opens its window under
    /// Xvfb and runs the script against it; returns when the script and the program have ended.
    /// </summary>
    private static string RunSetup(string url, string tasks, string script)
    {
        var folder = Directory.CreateTempSubdirectory("setup").FullName;
        CopyFolder(Path.Combine(Root, "NorraRen.SMM.Connector.Apps.SetupApp/bin/Debug/net48"), folder);
        var config = Path.Combine(folder, "NorraRen.SMM.Connector.Apps.SetupApp.exe.config");
        // The API and download base addresses are both replaced by the same URL, so one server
        // answers both kinds of request.
        File.WriteAllText(config, File.ReadAllText(config).Replace("https://api.connector.example/", url).Replace("https://download.connector.example/", url));
        Directory.CreateDirectory(Path.GetDirectoryName(SetupLog)!);
        // Deleting the log first means the tests read only the lines written by this run.
        File.Delete(SetupLog);

        // xvfb-run -a takes a free display number. Mono runs in the background as job 1, and
        // xdotool --sync blocks until a window named Connector appears. The click helper presses
        // at a fixed point inside that window before the caller's script runs. Doubled braces are
        // the literal braces of the bash function.
        var start = new ProcessStartInfo("xvfb-run", ["-a", "-s", "-screen 0 800x600x24", "bash", "-c",
            $"mono '{folder}/NorraRen.SMM.Connector.Apps.SetupApp.exe' & W=$(xdotool search --sync --name 'Connector' | head -1); sleep 1; click() {{ xdotool mousemove --window $W 50 235 click 1; }}; {script}"])
        { RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["MONO_IOMAP"] = "all";
        // Sends the scheduled-task output to the given folder, where the first test reads the task
        // file.
        start.Environment["TASK_SCHEDULER_FOLDER"] = tasks;
        using var process = Process.Start(start)!;
        // Both streams are drained before waiting, so a full pipe cannot stall the child. The
        // combined text is returned for use as an assertion message.
        var output = process.StandardOutput.ReadToEndAsync();
        var errors = process.StandardError.ReadToEndAsync();
        Assert.True(process.WaitForExit(120_000), "Kurulum programı kapanmadı");
        return output.Result + errors.Result;
    }

    [Fact]
    public async Task Basla_InstallsTheConnector_RegistersTheTask_StartsTheClient_AndCloses()
    {
        await using var server = await StubServer.StartAsync();
        CopyFolder(Path.Combine(Root, "stubs/ClientApp/bin/Debug/net48"), Path.Combine(server.Packages, "connector"));
        CopyFolder(Path.Combine(Root, "stubs/UpdaterApp/bin/Debug/net48"), Path.Combine(server.Packages, "updater"));
        foreach (var folder in new[] { "/İşteÇözüm/Connector", "/İşteÇözüm/Updater" })
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Directory.CreateDirectory("/İşteÇözüm/Log");
        File.Delete("/İşteÇözüm/Log/ClientApp.txt");
        var tasks = Directory.CreateTempSubdirectory("tasks").FullName;

        // The script's wait blocks until the setup program exits on its own, so the run also
        // checks that the window closes after success.
        var output = RunSetup(server.Url, tasks, "click; wait");

        Assert.True(File.Exists("/İşteÇözüm/Connector/NorraRen.SMM.Connector.Apps.ClientApp.exe"), output);
        Assert.True(File.Exists("/İşteÇözüm/Updater/NorraRen.SMM.Connector.Apps.UpdaterApp.exe"));
        Assert.Contains("action=/İşteÇözüm/Connector/NorraRen.SMM.Connector.Apps.ClientApp.exe", File.ReadAllText(Path.Combine(tasks, "İşteÇözüm Connector Startup.task")));
        await WorkerRun.WaitUntil(() => File.Exists("/İşteÇözüm/Log/ClientApp.txt"));
        Assert.Contains("istemcisi başlatıldı", File.ReadAllText("/İşteÇözüm/Log/ClientApp.txt"));
        var log = File.ReadAllText(SetupLog);
        foreach (var step in new[] { "Kurulum başlıyor", "Gerekli klasörler oluşturuluyor", "Gerekli dosyalar indiriliyor", "Başlangıç ayarları yapılıyor", "Uygulama başlatılıyor", "Kurulum başarıyla tamamlandı" })
            Assert.Contains(step, log);
    }

    [Fact]
    public void Basla_WithTheServerDown_ShowsTheFailure_AndEnablesTheButtonAgain()
    {
        var tasks = Directory.CreateTempSubdirectory("tasks").FullName;
        // Run $1: presses "Başla" every 2 s until it has started (a press while the button is still disabled does
        // nothing), then waits for it to fail; 30 s for each.
        const string run = "for i in $(seq 150); do [ $((i % 10)) = 1 ] && click; sleep 0.2; [ $(grep -c 'Kurulum başlıyor' " + SetupLog + ") -ge $1 ] && break; done; "
            + "for i in $(seq 150); do [ $(grep -c 'Kurulum tamamlanamadı' " + SetupLog + ") -ge $1 ] && return; sleep 0.2; done";

        // The second run can only start if the button is usable again after the first failure. If
        // the window is still open afterwards, job 1 is killed so that the wait in RunSetup can
        // end.
        RunSetup("http://127.0.0.1:9/", tasks, $"run() {{ {run}; }}; run 1; run 2; xdotool search --name 'Connector' > /dev/null && kill %1");

        var log = File.ReadAllText(SetupLog);
        Assert.Equal(2, log.Split("Kurulum başlıyor").Length - 1);
        Assert.Contains("Connection refused", log);
        Assert.DoesNotContain("Kurulum başarıyla tamamlandı", log);
    }
}
