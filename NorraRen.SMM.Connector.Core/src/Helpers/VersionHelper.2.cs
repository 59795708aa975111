/*
 * Compares dotted version strings and reads the file versions of the client, updater and worker
 * executables. Each reader returns the FileVersion resource if the file exists and a zero version
 * string if it does not, so its result can go straight into IsVersionGreater.
 */
using Newtonsoft.Json.Linq;



namespace NorraRen.SMM.Connector.Core.Helpers;
    public class VersionHelper
    {
        /// <summary>
        /// Returns true only when newVersion is strictly higher. An empty current version counts as
        /// older than anything, and it is checked first, so two empty inputs give true.
        /// </summary>
        public static bool IsVersionGreater(string currentVersion, string newVersion)
        {
            if (string.IsNullOrWhiteSpace(currentVersion))
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(newVersion))
            {
                return false;
            }
            // Every part must parse as an int, or int.Parse throws; for example, 1.0-beta fails.
            int[] currentVersionParts = currentVersion.Split('.').Select(int.Parse).ToArray();
            int[] newVersionParts = newVersion.Split('.').Select(int.Parse).ToArray();
            int maxLength = Math.Max(currentVersionParts.Length, newVersionParts.Length);

            for (int i = 0; i < maxLength; i++)
            {
                // A missing part counts as 0, so 1.2 equals 1.2.0 and 1.2.1 beats 1.2 on the third
                // part.
                int currentPart = i < currentVersionParts.Length ? currentVersionParts[i] : 0;
                int newPart = i < newVersionParts.Length ? newVersionParts[i] : 0;

                if (newPart > currentPart)
                    return true;
                if (newPart < currentPart)
                    return false;
            }

            return false;
        }
        public static string GetClientApplicationVersion()
        {
            var clientPath = Path.Combine(ApplicationDirectories.GetConnectorFolder(), "NorraRen.SMM.Connector.Apps.ClientApp.exe");
            var version = "0.0.0.0";
            if (File.Exists(clientPath))
            {
                version = System.Diagnostics.FileVersionInfo.GetVersionInfo(clientPath).FileVersion;

            }
            return version;
        }
        public static string GetWorkerVersion(string workerFilePath)
        {
            var clientPath = Path.Combine(workerFilePath);
            var version = "0.0.0.0";
            if (File.Exists(clientPath))
            {
                version = System.Diagnostics.FileVersionInfo.GetVersionInfo(clientPath).FileVersion;

            }
            return version;
        }
        public static string GetUpdaterApplicationVersion()
        {
            var updaterPath = Path.Combine(ApplicationDirectories.GetUpdaterFolder(), "NorraRen.SMM.Connector.Apps.UpdaterApp.exe");
            var updaterVersion = "0.0.0.0";
            if (File.Exists(updaterPath))
            {
                updaterVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(updaterPath).FileVersion;
            }
            return updaterVersion;
        }

    }
