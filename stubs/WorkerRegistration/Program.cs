// Stand-in of the client program's part that sets up a worker: it migrates the local database, points
// ConnectorParameters at the given server, signs in there and writes the ConnectorWorker row.
// Usage: WorkerRegistration <apiUrl> <username> <password> <serviceId>
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Enums;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Model;

var (apiUrl, username, password, serviceId) = (args[0], args[1], args[2], args[3]);

var parameters = ConfigurationHelper.GetConnectorParameters();
using var db = DbContextFactory.Create();
db.ConnectorParameters.Attach(parameters);
parameters.ApiUrl = apiUrl;
parameters.DownloadApiUrl = apiUrl;

var client = new AlleNixApiClient(apiUrl, apiUrl);
var token = client.GetAccessToken(new ConnectorLoginRequestModel { Username = username, Password = password });
if (!token.IsSuccess)
{
    Console.Error.WriteLine("Giriş yapılamadı: " + token.ErrorMessage);
    return 1;
}
client.SetAccessToken(token.Data!);
var user = client.GetUserInfo().Data!;

var worker = db.ConnectorWorker.FirstOrDefault(o => o.ServiceId == serviceId);
if (worker == null)
{
    worker = new ConnectorWorker { ServiceId = serviceId, ServiceKey = Guid.NewGuid().ToString() };
    db.ConnectorWorker.Add(worker);
}
worker.UserId = user.Id;
worker.Username = user.Username;
worker.AccessToken = token.Data;
worker.ApplicationType = user.ClientApplicationType;
worker.ServiceName = serviceId;
worker.ServicePath = Path.Combine(ApplicationDirectories.GetWorkersFolder(), serviceId);
worker.ConnectorWorkerStatus = ConnectorWorkerStatusType.Installed;
db.SaveChanges();
Console.WriteLine($"ConnectorWorker {worker.ServiceId} (ServiceKey {worker.ServiceKey}) {apiUrl} için yazıldı.");
return 0;
