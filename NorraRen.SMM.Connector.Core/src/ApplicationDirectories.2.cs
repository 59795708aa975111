/*
 * Derives the application's folder layout from the root of the drive or share the running program
 * was loaded from. Every path sits under a fixed base folder at that root and is built by chained
 * Path.Combine calls, so changing GetApplicationBaseFolder moves all of them.
 * CreateApplicationDirectories makes the working folders on demand, but the Client and Config
 * folders are only resolved here, never created.
 */
using System;
using System.IO;

namespace NorraRen.SMM.Connector.Core
{
    public static class ApplicationDirectories
    {
        /// <summary>
        /// Returns only the root of the program's base directory, such as "C:\" for a program under
        /// C:\, so the layout does not depend on where inside that drive the program runs.
        /// </summary>
        public static string GetSystemFolder()
        {
            return Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static string GetApplicationBaseFolder()
        {
            return Path.Combine(GetSystemFolder(), "İşteÇözüm");
        }

        public static string GetConnectorFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Connector");
        }

        public static string GetConnectorPath()
        {
            // Returns the expected location of the client executable inside the Connector folder.
            // The file's existence is not checked.
            return Path.Combine(GetConnectorFolder(), "NorraRen.SMM.Connector.Apps.ClientApp.exe");
        }

        public static string GetUpdaterFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Updater");
        }

        public static string GetDataFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Data");
        }

        public static string GetDatabasePath()
        {
            // The Data folder is created by CreateApplicationDirectories, but the database file
            // itself is not created here.
            return Path.Combine(GetDataFolder(), "appDb.db");
        }

        public static string GetClientFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Client");
        }

        public static string GetConfigFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Config");
        }

        public static string GetChromeFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Chrome");
        }
        public static string GetTmpFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Tmp");
        }

        public static string GetLogFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Log");
        }

        public static string GetWorkersFolder()
        {
            return Path.Combine(GetApplicationBaseFolder(), "Workers");
        }

        /// <summary>
        /// Creates seven folders: Updater, Tmp, Connector, Log, Data, Chrome and Workers.
        /// Directory.CreateDirectory also creates missing parents, so the first call creates the
        /// base folder as well. Folders that already exist are left untouched, so repeated calls
        /// are harmless.
        /// </summary>
        public static void CreateApplicationDirectories()
        {

            if (!Directory.Exists(GetUpdaterFolder()))
            {
                Directory.CreateDirectory(GetUpdaterFolder());
            }

            if (!Directory.Exists(GetTmpFolder()))
            {
                Directory.CreateDirectory(GetTmpFolder());
            }

            if (!Directory.Exists(GetConnectorFolder()))
            {
                Directory.CreateDirectory(GetConnectorFolder());
            }

            if (!Directory.Exists(GetLogFolder()))
            {
                Directory.CreateDirectory(GetLogFolder());
            }

            if (!Directory.Exists(GetDataFolder()))
            {
                Directory.CreateDirectory(GetDataFolder());
            }

            if (!Directory.Exists(GetChromeFolder()))
            {
                Directory.CreateDirectory(GetChromeFolder());
            }

            if (!Directory.Exists(GetWorkersFolder()))
            {
                Directory.CreateDirectory(GetWorkersFolder());
            }
        }
    }
}
