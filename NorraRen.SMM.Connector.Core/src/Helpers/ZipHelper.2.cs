/*
 * Writes zip bytes to a temporary file in a fresh GUID-named folder under the tmp folder. It
 * extracts the file into filePath, overwriting existing files, then deletes the temporary folder.
 */
using System.IO.Compression;

namespace NorraRen.SMM.Connector.Core.Helpers;
    public static class ZipHelper
    {
        public static void ExtractZipToDirectory(byte[] zipData, string filePath)
        {
            // Geçici dizin oluştur
            string tempDir = Path.Combine(ApplicationDirectories.GetTmpFolder(), Guid.NewGuid().ToString());
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }
            Directory.CreateDirectory(tempDir);

            // Zip verisini temp dizine yaz
            string zipFilePath = "tmp.zip";
            string tempZipPath = Path.Combine(tempDir, zipFilePath);
            File.WriteAllBytes(tempZipPath, zipData);

            // Zip dosyasını aç ve çıkart
            ZipFile.ExtractToDirectory(tempZipPath, filePath,true);

            // Temizlik
            Directory.Delete(tempDir, true);

        }

        

    }
