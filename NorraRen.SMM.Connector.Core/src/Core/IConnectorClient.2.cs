/*
 * Single asynchronous entry point that runs a named action with string parameters and an action
 * id.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using RestSharp;

namespace NorraRen.SMM.Connector.Core.Core
{
    public interface IConnectorClient
    {
        Task Run(string Action, string Parameters, int ActionId);
    }
}
