/*
 * Entity storing login settings for one worker, linked by ConnectorWorkerId: an application key,
 * username, password and customer number, all optional.
 */
using NorraRen.SMM.Connector.Core.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorLucaSession
{
    [Key]
    public Int32 Id { get; set; }

    [ForeignKey(nameof(ConnectorWorker))]
    public Int32 ConnectorWorkerId { get; set; }
    public virtual ConnectorWorker ConnectorWorker { get; set; }

    public String? ApplicationKey { get; set; }
    public String? Username { get; set; }
    public String? Password { get; set; }
    public String? CustomerNumber { get; set; }
}
