/*
 * Persisted record of one connector worker. It holds the worker's install status, the owning user,
 * its service identity and client application type, plus optional SQL Server connection settings
 * and data-path settings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using NorraRen.SMM.Connector.Core.Enums;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Core.AppDb
{
    public class ConnectorWorker
    {
        [Key]
        public int Id { get; set; }
        public ConnectorWorkerStatusType ConnectorWorkerStatus { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Together with ServiceKey, these are plain strings with no key or index attribute, so
        /// duplicates are not prevented here.
        /// </summary>
        public string ServiceId { get; set; }//ServiceId
        public string ServiceKey { get; set; }//ServiceKey
        public string ServiceName { get; set; }
        public string ServicePath { get; set; }
        public ClientApplicationType ApplicationType { get; set; }
        public string? AccessToken { get; set; }
        public string? Username { get; set; }
        public string? SqlServerName { get; set; }
        public string? SqlDatabaseName { get; set; }
        public string? SqlDatabaseUser { get; set; }
        public string? SqlDatabasePassword { get; set; }
        public bool SqlIntegratedSecurity { get; set; }
        public string? MikroKomGmsNetDataPath { get; set; }
        public string? ZirveDataPath { get; set; }
        /// <summary>
        /// Nullable, so a worker can exist with no recorded update attempt.
        /// </summary>
        public DateTime? LastUpdateTryDate { get; set; }
    }
}
