/*
 * Wraps an API response as success and unauthorized flags, an optional error message and a typed
 * payload; both flags default to false.
 */
using System.Text.Json.Serialization;

namespace NorraRen.SMM.Connector.Model
{
    public class ConnectorApiResult<TModel>
    {
        public bool IsSuccess { get; set; }
        public bool IsUnauthorized { get; set; }
        public string? ErrorMessage { get; set; }
        public TModel? Data { get; set; }
    }
}
