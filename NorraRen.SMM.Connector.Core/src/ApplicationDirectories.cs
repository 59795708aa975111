/*
 * Lays out the application's folders under the root of the drive that holds the running program's
 * base directory. Each path is built by joining names onto GetApplicationBaseFolder, so moving
 * that one folder moves the whole layout. The getters only compute strings and never touch the
 * disk. CreateApplicationDirectories then creates some of these folders.
 */
using System;
using System.IO;

namespace NorraRen.SMM.Connector.Core;

public static class ApplicationDirectories
{
    public static string GetSystemFolder()
    {
        // GetPathRoot keeps only the root. For example, a base directory of C:\Apps\X\ gives C:\,
        // so where the executable sits within the drive does not affect any path here.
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
        return Path.Combine(GetConnectorFolder(), "NorraRen.SMM.Connector.Apps.ClientApp.exe");
    }

    public static string GetUpdaterFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Updater");
    }

    public static string GetDataFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Data");
    }

    public static string GetDatabasePath()
    {
        // The database file sits in Data, which CreateApplicationDirectories creates, so its
        // folder exists once that method has run.
        return System.IO.Path.Combine(GetDataFolder(), "appDb.db");
    }

    public static string GetClientFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Client");
    }

    public static string GetConfigFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Config");
    }

    public static string GetChromeFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Chrome");
    }

    public static string GetTmpFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Tmp");
    }

    public static string GetLogFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Log");
    }

    public static string GetWorkersFolder()
    {
        return System.IO.Path.Combine(GetApplicationBaseFolder(), "Workers");
    }

    /// <summary>
    /// This creates Updater, Tmp, Connector, Log, Data, Chrome and Workers, but not Client or
    /// Config. The base folder appears as a parent because Directory.CreateDirectory also creates
    /// missing parents, so the order of these blocks does not matter.
    /// </summary>
    public static void CreateApplicationDirectories()
    {
        if (!System.IO.Directory.Exists(GetUpdaterFolder()))
        {
            System.IO.Directory.CreateDirectory(GetUpdaterFolder());
        }

        if (!System.IO.Directory.Exists(GetTmpFolder()))
        {
            System.IO.Directory.CreateDirectory(GetTmpFolder());
        }

        if (!System.IO.Directory.Exists(GetConnectorFolder()))
        {
            System.IO.Directory.CreateDirectory(GetConnectorFolder());
        }

        if (!System.IO.Directory.Exists(GetLogFolder()))
        {
            System.IO.Directory.CreateDirectory(GetLogFolder());
        }

        if (!System.IO.Directory.Exists(GetDataFolder()))
        {
            System.IO.Directory.CreateDirectory(GetDataFolder());
        }

        if (!System.IO.Directory.Exists(GetChromeFolder()))
        {
            System.IO.Directory.CreateDirectory(GetChromeFolder());
        }

        if (!System.IO.Directory.Exists(GetWorkersFolder()))
        {
            System.IO.Directory.CreateDirectory(GetWorkersFolder());
        }
    }
}
