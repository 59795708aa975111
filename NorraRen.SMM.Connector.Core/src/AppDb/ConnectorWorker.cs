/*
 * Entity describing one connector worker: its user, service identity, name and path, and its
 * install status. It also records the client application type it targets, an access token, SQL
 * Server connection settings and data folders for particular programs.
 */
using NorraRen.SMM.Connector.Core.Enums;
using NorraRen.SMM.Connector.Model;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorWorker
{
    [Key]
    public Int32 Id { get; set; }
    public Int32 UserId { get; set; }
    /// <summary>
    /// WorkerProvider matches this value against the name of the folder that holds the running
    /// executable.
    /// </summary>
    public String? ServiceId { get; set; }
    public String? ServiceKey { get; set; }
    public String? ServiceName { get; set; }

    public ConnectorWorkerStatusType ConnectorWorkerStatus { get; set; }

    public String? ServicePath { get; set; }

    public ClientApplicationType ApplicationType { get; set; }

    public String? AccessToken { get; set; }

    public String? Username { get; set; }
    public String? SqlServerName { get; set; }
    public String? SqlDatabaseName { get; set; }
    public String? SqlDatabaseUser { get; set; }
    public String? SqlDatabasePassword { get; set; }
    public Boolean SqlIntegratedSecurity { get; set; }
    public String? MikroKomGmsNetDataPath { get; set; }
    public String? ZirveDataPath { get; set; }
    public DateTime? LastUpdateTryDate { get; set; }
}
