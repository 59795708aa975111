/*
 * Reads the end of the newest .txt log whose name contains the given service id, capped at
 * maxBytes, and returns it with its file name. When the folder or a matching file is missing, it
 * returns a placeholder file name with a message. If only the matching file is missing, the
 * message also lists up to 20 of the newest files.
 */
using System.Text;

namespace NorraRen.SMM.Connector.Core.Helpers;

public static class LogArchiveHelper
{
    public static (string FileName, string Content) GetLogTail(long maxBytes, string serviceId)
    {
        var logFolder = ApplicationDirectories.GetLogFolder();
        if (!Directory.Exists(logFolder))
        {
            return ("log_bulunamadi.txt", "Log klasörü bulunamadı.");
        }
        var directoryInfo = new DirectoryInfo(logFolder);
        var files = directoryInfo.GetFiles("*.txt");

        // A null or empty serviceId matches nothing, so it always falls through to the listing.
        var selectedFile = files
            .Where(o => !string.IsNullOrEmpty(serviceId) && o.Name.Contains(serviceId, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(o => o.LastWriteTime)
            .FirstOrDefault();

        if (selectedFile == null)
        {
            var listing = string.Join(Environment.NewLine, files
                .OrderByDescending(o => o.LastWriteTime)
                .Take(20)
                .Select(o => $"{o.LastWriteTime:yyyy-MM-dd HH:mm} | {o.Name}"));

            return ("log_bulunamadi.txt",
                $"Bu worker'a (ServiceId: {serviceId}) ait log dosyası bulunamadı.{Environment.NewLine}" +
                $"Klasördeki dosyalar:{Environment.NewLine}{listing}");
        }
        // FileShare.ReadWrite lets the file be read while another writer still has it open.
        using var stream = new FileStream(selectedFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        if (stream.Length > maxBytes)
        {
            stream.Seek(stream.Length - maxBytes, SeekOrigin.Begin);
        }
        using var reader = new StreamReader(stream, Encoding.UTF8);
        var content = reader.ReadToEnd();
        var firstNewLine = content.IndexOf('\n');
        // After a seek the text starts mid-line, so everything up to the first newline is dropped.
        // A file no longer than maxBytes is returned whole.
        if (stream.Length > maxBytes && firstNewLine >= 0)
        {
            content = content[(firstNewLine + 1)..];
        }
        return (selectedFile.Name, content);
    }
}
