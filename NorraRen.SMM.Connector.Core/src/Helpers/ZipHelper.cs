/*
 * Unpacks zip bytes into a target folder by writing them to a temporary file under the app's tmp
 * folder, extracting from that file, and then removing the temporary folder.
 */
using System.IO.Compression;

namespace NorraRen.SMM.Connector.Core.Helpers;

public static class ZipHelper
{
    public static void ExtractZipToDirectory(byte[] zipData, string filePath)
    {
        // A fresh GUID folder keeps concurrent calls from sharing tmp.zip. Extraction overwrites
        // existing files in filePath.
        var tmpFolder = Path.Combine(ApplicationDirectories.GetTmpFolder(), Guid.NewGuid().ToString());
        if (Directory.Exists(tmpFolder))
        {
            Directory.Delete(tmpFolder, true);
        }
        Directory.CreateDirectory(tmpFolder);
        var tmpFile = "tmp.zip";
        var tmpFilePath = Path.Combine(tmpFolder, tmpFile);
        try
        {
            File.WriteAllBytes(tmpFilePath, zipData);
            using (var archive = ZipFile.OpenRead(tmpFilePath))
            {
                archive.ExtractToDirectory(filePath, true);
            }
        }
        finally
        {
            // Runs even when writing or extracting throws, so no temporary copy of the archive is
            // left behind.
            Directory.Delete(tmpFolder, true);
        }
    }
}
