/*
 * Contract for running one action by name, with its parameter string and action id.
 */
using System.Threading.Tasks;

namespace NorraRen.SMM.Connector.Core.Core;

public interface IConnectorClient
{
    Task Run(string Action, string Parameters, int ActionId);
}
