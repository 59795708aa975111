/*
 * Entity holding two URL settings, ApiUrl and DownloadApiUrl, keyed by Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorParameters
{
    [Key]
    public Int32 Id { get; set; }
    public String ApiUrl { get; set; }
    public String DownloadApiUrl { get; set; }
}
