/*
 * Turns a JSON string into an instance of the requested type with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace NorraRen.SMM.Connector.Core.Core
{
    public class ConnectorActionManager
    {
        
        public static TData Create<TData>(string data)
        {
            return (TData)JsonConvert.DeserializeObject(data, typeof(TData));
        }
    }
}
