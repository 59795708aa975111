/*
 * Entity for an action queued for one worker: an action name, an argument string, an optional
 * planned run time and a count of runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppAction
{
    [Key]
    public Int32 Id { get; set; }

    [ForeignKey(nameof(ConnectorWorker))]
    public Int32 ConnectorWorkerId { get; set; }
    public virtual ConnectorWorker ConnectorWorker { get; set; }

    public String? Action { get; set; }
    public String? Arguments { get; set; }
    public DateTime? PlannedRunTime { get; set; }
    public Int32 RunCount { get; set; }
}
