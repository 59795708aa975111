/*
 * Keyed database row holding the connector's two endpoint URLs, either of which may be unset.
 */
using System.ComponentModel.DataAnnotations;

namespace NorraRen.SMM.Connector.Core.AppDb
{
    public class ConnectorParameters
    {
        [Key]
        public int Id { get; set; }

        public string? ApiUrl { get; set; }

        public string? DownloadApiUrl { get; set; }
    }
}
