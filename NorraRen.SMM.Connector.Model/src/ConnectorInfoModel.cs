/*
 * Holds the messages exchanged between a connector and the server: version info, client
 * registration requests and replies, login credentials and log entries. ConnectorClientInfoModel
 * repeats the fields of ConnectorClientInfoRequestModel and adds CurrentWorkerVersion.
 * Non-nullable strings here have no initialiser, so they are null until set despite their declared
 * type.
 */
using System;
using System.ComponentModel;

namespace NorraRen.SMM.Connector.Model
{
    public class ConnectorInfoModel
    {
        public string CurrentConnectorVersion { get; set; }
        public string CurrentUpdaterVersion { get; set; }
    }

    public class ConnectorClientInfoModel
    {
        public ClientApplicationType ApplicationType { get; set; }

        public string ConnectorId { get; set; }

        public string ClientVersion { get; set; }
        public string WorkerVersion { get; set; }

        public string CurrentWorkerVersion { get; set; }
    }

    public class ConnectorInfoRequestModel
    {
        public string ConnectorId { get; set; }

        /// <summary>
        /// ApplicationType is nullable only here, so a request can leave it out instead of
        /// defaulting to Luca.
        /// </summary>
        public ClientApplicationType? ApplicationType { get; set; }

        public string? ConnectorVersion { get; set; }
        public string? ApplicationVersion { get; set; }
    }
    public class ConnectorClientInfoRequestModel
    {
        public ClientApplicationType ApplicationType { get; set; }

        public string ConnectorId { get; set; }

        public string ClientVersion { get; set; }
        public string WorkerVersion { get; set; }
    }


    public class ConnectorInfoResult
    {
        public string DealerName { get; set; }
        public string AccountantName { get; set; }
        public string AccountantUsername { get; set; }
        public ClientApplicationType ClientApplicationType { get; set; }
        public string ClientApplicationVersion { get; set; }
        public string ConnectorApplicationVersion { get; set; }
        public string ConnectorUpdaterVersion { get; set; }

        public bool IsConnected { get; set; }
    }

    public class ConnectorLoginRequestModel
    {
        public string? Username { set; get; }
        public string? Password { set; get; }
    }
    public class ConnectorLogRequestModel
    {
        /// <summary>
        /// In log requests ConnectorId is a Guid, while the other models use a string, so values
        /// must be converted between the two.
        /// </summary>
        public Guid ConnectorId { get; set; }
        public string Action { get; set; }
        public string Parameters { get; set; }
        public string? ExceptionType { get; set; }
        public string? Message { get; set; }
        public string? Description { get; set; }

        public DateTime LogDate { get; set; }
        /// <summary>
        /// LogLevel is an int rather than a ConnectorLogLevel; casting the enum gives 0 for Debug
        /// up to 3 for Error.
        /// </summary>
        public int LogLevel { get; set; }
    }
}
