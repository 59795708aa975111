/*
 * Turns a JSON string into an object of the requested type through Newtonsoft.Json, adding no
 * validation or error handling of its own.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Model;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace NorraRen.SMM.Connector.Core.Core;

public class ConnectorActionManager
{
    public static TData Create<TData>(string data)
    {
        return JsonConvert.DeserializeObject<TData>(data);
    }
}
