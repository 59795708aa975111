/*
 * Entity row for one queued action: an action name and its argument string, tied to a worker, with
 * an optional planned run time and a run counter.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppAction
{
    [Key]
    public int Id { get; set; }

    [ForeignKey("ConnectorWorker")]
    public int ConnectorWorkerId { get; set; }
    public virtual ConnectorWorker? ConnectorWorker { get; set; } = null!;


    public required string Action { get; set; }
    public required string Arguments { get; set; }
    public DateTime? PlannedRunTime { get; set; }
    public int RunCount { get; set; }
}
