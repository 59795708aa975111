/*
 * Deploys a zipped folder update next to a target folder, using sibling folders that end in .new,
 * .old and .failed. Stage extracts the zip into .new and checks for a required file. Swap then
 * moves the current contents into .old and the staged contents into the target, undoing its moves
 * if any step throws. Rollback restores .old and parks the current contents in .failed. Whole
 * entries are moved rather than files overwritten, and CleanStaging and RemoveSideFolders clear
 * leftover folders.
 */
using System.IO.Compression;

namespace NorraRen.SMM.Connector.Core.Helpers;

public static class FolderDeployHelper
{
    /// <summary>
    /// TrimEnd removes trailing backslashes, so C:\App\ becomes C:\App.new rather than a .new entry
    /// inside the folder.
    /// </summary>
    public static string GetStagingFolder(string targetFolder) => targetFolder.TrimEnd('\\') + ".new";

    public static string GetBackupFolder(string targetFolder) => targetFolder.TrimEnd('\\') + ".old";

    private static string GetFailedFolder(string targetFolder) => targetFolder.TrimEnd('\\') + ".failed";

    /// <summary>
    /// Zip içeriğini <targetFolder>.new klasörüne çıkarır. Uygulanmaya hazır staging yolunu döndürür.
    /// </summary>
    public static string Stage(byte[] zipData, string targetFolder, string requiredFileName)
    {
        var staging = GetStagingFolder(targetFolder);
        // Any staging folder left from an earlier attempt is removed first, so the folder holds
        // only this package's files.
        if (Directory.Exists(staging))
        {
            Retry(() => Directory.Delete(staging, true));
        }
        Directory.CreateDirectory(staging);

        using var stream = new MemoryStream(zipData);
        using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
        archive.ExtractToDirectory(staging, overwriteFiles: true);

        // This check runs after extraction. When it fails, the extracted staging folder stays
        // until the next Stage, CleanStaging or RemoveSideFolders.
        if (!string.IsNullOrEmpty(requiredFileName) && !File.Exists(Path.Combine(staging, requiredFileName)))
        {
            throw new InvalidDataException("Güncelleme paketi eksik: " + requiredFileName + " bulunamadı.");
        }

        return staging;
    }

    /// <summary>
    /// Çalışan veri klasörünü <hedef>.old olarak kenara alır, yerine <hedef>.new'i taşır.
    /// Hiçbir dosyayı üzerine yazmaz; değiştirilecek dosya kilitlenmiş olsa bile tüm klasör kenara çekilir.
    /// </summary>
    public static void Swap(string targetFolder)
    {
        var staging = GetStagingFolder(targetFolder);
        var backup = GetBackupFolder(targetFolder);

        // Swap needs an earlier Stage call for the same target.
        if (!Directory.Exists(staging))
        {
            throw new InvalidOperationException("Hazırlanmış güncelleme klasörü bulunamadı.");
        }

        // Only one backup generation is kept: the old .old folder is deleted before the current
        // contents move in.
        if (Directory.Exists(backup))
        {
            Retry(() => Directory.Delete(backup, true));
        }

        // Creating the target lets a first install with no existing folder take the same path.
        Directory.CreateDirectory(targetFolder);
        Directory.CreateDirectory(backup);

        // These lists record each name moved so far, so the catch block can reverse exactly those
        // moves.
        var movedToBackup = new List<string>();
        var movedFromStaging = new List<string>();
        try
        {
            foreach (var entry in Directory.GetFileSystemEntries(targetFolder))
            {
                MoveEntry(entry, Path.Combine(backup, Path.GetFileName(entry)));
                movedToBackup.Add(Path.GetFileName(entry));
            }
            foreach (var entry in Directory.GetFileSystemEntries(staging))
            {
                MoveEntry(entry, Path.Combine(targetFolder, Path.GetFileName(entry)));
                movedFromStaging.Add(Path.GetFileName(entry));
            }
        }
        catch
        {
            // Yarıda kaldı: önceki sürümü geri getir.
            foreach (var name in movedFromStaging)
            {
                // Staged entries leave the target first, so the backed-up entries can return
                // without name clashes.
                TryMoveEntry(Path.Combine(targetFolder, name), Path.Combine(staging, name));
            }
            foreach (var name in movedToBackup)
            {
                TryMoveEntry(Path.Combine(backup, name), Path.Combine(targetFolder, name));
            }
            // TryMoveEntry swallows errors while undoing, and the backup folder is deleted only if
            // everything came back out of it. The original exception is then rethrown.
            TryDeleteEmpty(backup);
            throw;
        }

        // On success .old keeps the previous version for Rollback, and the staging folder is
        // removed once it is empty.
        TryDeleteEmpty(staging);
    }

    /// <summary>
    /// <hedef>.old → <hedef>; çalışan sürüm de <hedef>.failed altına kenara alınır (sonra incelenir).
    /// </summary>
    public static void Rollback(string targetFolder)
    {
        var backup = GetBackupFolder(targetFolder);
        var failed = GetFailedFolder(targetFolder);

        // Rollback needs the .old folder that a successful Swap leaves behind.
        if (!Directory.Exists(backup))
        {
            throw new InvalidOperationException("Geri dönülecek yedek bulunamadı.");
        }

        if (Directory.Exists(failed))
        {
            Retry(() => Directory.Delete(failed, true));
        }
        Directory.CreateDirectory(failed);
        Directory.CreateDirectory(targetFolder);

        // The current contents go to .failed first, emptying the target before the backup entries
        // move in.
        foreach (var entry in Directory.GetFileSystemEntries(targetFolder))
        {
            MoveEntry(entry, Path.Combine(failed, Path.GetFileName(entry)));
        }
        foreach (var entry in Directory.GetFileSystemEntries(backup))
        {
            MoveEntry(entry, Path.Combine(targetFolder, Path.GetFileName(entry)));
        }

        // The .failed folder is kept so the failed version can be inspected; the next Rollback
        // replaces it.
        TryDeleteEmpty(backup);
    }

    private static void MoveEntry(string from, string to)
    {
        // Directories and files need different move calls. Anything that is not an existing
        // directory is treated as a file.
        if (Directory.Exists(from))
        {
            Retry(() => Directory.Move(from, to));
        }
        else
        {
            Retry(() => File.Move(from, to));
        }
    }

    private static void TryMoveEntry(string from, string to)
    {
        try
        {
            // Entries that are already gone are skipped, and any error is ignored, so an undo step
            // never replaces the exception being rethrown.
            if (Directory.Exists(from) || File.Exists(from))
            {
                MoveEntry(from, to);
            }
        }
        catch
        {
        }
    }

    private static void TryDeleteEmpty(string folder)
    {
        try
        {
            // Only an empty folder is deleted, so a backup that still holds entries after an
            // incomplete undo stays in place.
            if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
            {
                Directory.Delete(folder);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Yarım kalmış güncelleme artıklarını sessizce temizler (ör. başlangıçta).
    /// </summary>
    public static void CleanStaging(string targetFolder)
    {
        try
        {
            var staging = GetStagingFolder(targetFolder);
            if (Directory.Exists(staging))
            {
                // Unlike Stage, this makes no retries and ignores every error, so it can run at
                // startup without throwing.
                Directory.Delete(staging, true);
            }
        }
        catch
        {
        }
    }

    public static void RemoveSideFolders(string targetFolder)
    {
        foreach (var folder in new[] { GetStagingFolder(targetFolder), GetBackupFolder(targetFolder), GetFailedFolder(targetFolder) })
        {
            if (Directory.Exists(folder))
            {
                Retry(() => Directory.Delete(folder, true));
            }
        }
    }

    /// <summary>
    /// Retries only IOException and UnauthorizedAccessException, waiting 2 seconds between tries.
    /// With the default 5 attempts, the fifth failure propagates after 8 seconds of waiting in all.
    /// Any other exception is thrown at once.
    /// </summary>
    private static void Retry(Action action, int attempts = 5)
    {
        for (var i = 1; ; i++)
        {
            try
            {
                action();
                break;
            }
            catch (Exception ex) when ((ex is IOException || ex is UnauthorizedAccessException) && i < attempts)
            {
                System.Threading.Thread.Sleep(2000);
            }
        }
    }
}
