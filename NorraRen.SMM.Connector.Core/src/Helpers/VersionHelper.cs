using System.Diagnostics;

namespace NorraRen.SMM.Connector.Core.Helpers;

public class VersionHelper
{
    public static bool IsVersionGreater(string currentVersion, string newVersion)
    {
        // A blank current version counts as older than anything, even a blank new one, so the
        // result is true.
        if (string.IsNullOrWhiteSpace(currentVersion))
        {
            return true;
        }

        if (string.IsNullOrWhiteSpace(newVersion))
        {
            return false;
        }

        // Every part must parse as an int, so a part such as 3-beta throws FormatException.
        var current = currentVersion.Split('.').Select(int.Parse).ToArray();
        var incoming = newVersion.Split('.').Select(int.Parse).ToArray();
        var length = Math.Max(current.Length, incoming.Length);

        for (var i = 0; i < length; i++)
        {
            var currentPart = i < current.Length ? current[i] : 0;
            var incomingPart = i < incoming.Length ? incoming[i] : 0;

            if (incomingPart > currentPart)
            {
                return true;
            }

            if (incomingPart < currentPart)
            {
                return false;
            }
        }

        return false;
    }

    public static string GetClientApplicationVersion()
    {
        string clientApplicationPath = ApplicationDirectories.GetConnectorPath();

        var version = "0.0.0.0";
        if (File.Exists(clientApplicationPath))
        {
            version = FileVersionInfo.GetVersionInfo(clientApplicationPath).FileVersion!;
        }

        return version;
    }

    public static string GetWorkerVersion(
        string workerFilePath
        )
    {
        // Path.Combine with a single argument returns that path unchanged, so workerFilePath must
        // already be the full path to the file.
        string workerPath = Path.Combine(workerFilePath);

        var version = "0.0.0.0";
        if (File.Exists(workerPath))
        {
            version = FileVersionInfo.GetVersionInfo(workerPath).FileVersion!;
        }

        return version;
    }

    public static string GetUpdaterApplicationVersion()
    {
        string updaterApplicationPath = Path.Combine(
            ApplicationDirectories.GetUpdaterFolder(),
            "NorraRen.SMM.Connector.Apps.UpdaterApp.exe");

        var version = "0.0.0.0";
        if (File.Exists(updaterApplicationPath))
        {
            version = FileVersionInfo.GetVersionInfo(updaterApplicationPath).FileVersion!;
        }

        return version;
    }
}
