using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace NorraRen.SMM.Connector.Core;

/// <summary>
/// restClient carries the bearer token and serves the JSON API and the migration package.
/// downloaderClient serves the other package downloads and never gets the Authorization header.
/// </summary>
public class AlleNixApiClient
{
    private RestClient restClient;
    private RestClient downloaderClient;

#if NET
    /// <summary>
    /// This reads both URLs from the first ConnectorParameters row. With no row, source is null and
    /// construction throws.
    /// </summary>
    public AlleNixApiClient(bool throwError = true)
    {
        using var dbContext = DbContextFactory.Create();
        var source = dbContext.ConnectorParameters.FirstOrDefault();
        // With throwError false, failing status codes reach GetResult instead of throwing. The
        // one-hour timeout applies to every call, not only downloads.
        var clientOptions = new RestClientOptions(source.ApiUrl)
        {
            ThrowOnAnyError = throwError,
            Timeout = TimeSpan.FromHours(1)
        };
        restClient = new RestClient(clientOptions);

        var downloadOptions = new RestClientOptions(source.DownloadApiUrl)
        {
            ThrowOnAnyError = throwError,
            Timeout = TimeSpan.FromHours(1)
        };
        downloaderClient = new RestClient(downloadOptions);
    }
#endif

    /// <summary>
    /// This builds the client without the database. API calls throw only on deserialization errors,
    /// so HTTP failures still reach GetResult as status codes. Downloads throw on any error.
    /// </summary>
    public AlleNixApiClient(string apiUrl, string downloadApiUrl)
    {
        var clientOptions = new RestClientOptions(apiUrl)
        {
            Timeout = TimeSpan.FromHours(1),
            ThrowOnDeserializationError = true,

        };
        restClient = new RestClient(clientOptions);

        var downloadOptions = new RestClientOptions(downloadApiUrl)
        {
            ThrowOnAnyError = true,
            Timeout = TimeSpan.FromHours(1)
        };
        downloaderClient = new RestClient(downloadOptions);
    }

    /// <summary>
    /// Only restClient gets the header, so downloaderClient requests go out without the token.
    /// </summary>
    public void SetAccessToken(string accessToken)
    {
        restClient.DefaultParameters.ReplaceParameter(new HeaderParameter("Authorization", $"Bearer {accessToken}"));
    }

    /// <summary>
    /// Maps every response to a ConnectorApiResult so callers branch on flags rather than on HTTP
    /// codes.
    /// </summary>
    public ConnectorApiResult<TResult> GetResult<TResult>(RestResponse<ConnectorApiResult<TResult>> restResponse)
        where TResult : class
    {
        // Only 200 counts as success. Other 2xx codes such as 204 fall into the error branch.
        if (restResponse.StatusCode == HttpStatusCode.OK)
        {
            // The deserialized body is returned as is and can be null if the body did not match
            // the type.
            return restResponse.Data;
        }
        else
        {
            if (restResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                // IsUnauthorized lets callers tell a rejected token apart from other failures.
                return new ConnectorApiResult<TResult>
                {
                    IsSuccess = false,
                    IsUnauthorized = true,
                    ErrorMessage = $"Bu işlem için yetkiniz bulunmuyor!"
                };
            }
            else
            {
                // The server's body is preferred. Otherwise the numeric status is shown, e.g.
                // ServiceUnavailable prints Status=503.
                return new ConnectorApiResult<TResult>
                {
                    IsSuccess = false,
                    ErrorMessage = restResponse.Content ?? $"Sunucuyla bağlantı kurulamadı! Status={restResponse.StatusCode.ToString("d")} Url={restResponse.Request.Resource}"
                };
            }
        }
    }

    /// <summary>
    /// Posts the login model as the request body. No token header is needed for this call.
    /// </summary>
    public ConnectorApiResult<string> GetAccessToken(ConnectorLoginRequestModel loginRequestModel)
    {
        var request = new RestRequest("token", Method.Post);
        request.AddBody(loginRequestModel);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> ValidateAccessToken()
    {
        // A GET on the same route checks whichever token SetAccessToken last attached.
        var request = new RestRequest("token", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<AppUserInfoDto> GetUserInfo()
    {
        var request = new RestRequest("userInfo", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<AppUserInfoDto>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<ConnectorInfoModel> GetConnectorInfo()
    {
        var request = new RestRequest("connectorInfo", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<ConnectorInfoModel>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<ConnectorClientInfoModel> GetConnectorClientInfo(ConnectorClientInfoRequestModel connectorClientInfoRequest)
    {
        var request = new RestRequest("connectorClient", Method.Post);
        request.AddBody(connectorClientInfoRequest);
        var restResponse = restClient.Execute<ConnectorApiResult<ConnectorClientInfoModel>>(request);
        return GetResult(restResponse);
    }

    /// <summary>
    /// Values are inserted without URL encoding, so they must not contain '&amp;', '#' or spaces.
    /// </summary>
    public ConnectorApiResult<string> ConnectorClientHeartBeat(string ConnectorId, string WorkerVersion, string ClientVersion)
    {
        var request = new RestRequest($"connectorClient?ConnectorId={ConnectorId}&WorkerVersion={WorkerVersion}&ClientVersion={ClientVersion}", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<ConnectorTelemetryResponseModel> SendConnectorTelemetry(ConnectorTelemetryModel model)
    {
        var request = new RestRequest("connectorTelemetry", Method.Post);
        request.AddBody(model);
        var restResponse = restClient.Execute<ConnectorApiResult<ConnectorTelemetryResponseModel>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> SendConnectorLogs(List<ConnectorLogItemModel> items)
    {
        var request = new RestRequest("connectorLogs", Method.Post);
        request.AddBody(items);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> UploadConnectorLogText(string fileName, string text)
    {
        var request = new RestRequest("connectorLogArchive", Method.Post);
        request.AddBody(new ConnectorLogTextModel { FileName = fileName, Text = text });
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    /// <summary>
    /// Deletion is requested with a GET, with the id unencoded in the query.
    /// </summary>
    public ConnectorApiResult<string> DeleteConnectorClient(string ConnectorId)
    {
        var request = new RestRequest("deleteConnectorClient?ConnectorId=" + ConnectorId, Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<ConnectorInfoResult> GetClientInfo(ConnectorInfoRequestModel connectorClientInfoRequest)
    {
        var request = new RestRequest("client", Method.Post);
        request.AddBody(connectorClientInfoRequest);
        var restResponse = restClient.Execute<ConnectorApiResult<ConnectorInfoResult>>(request);
        return GetResult(restResponse);
    }

    /// <summary>
    /// Same unencoded query building as ConnectorClientHeartBeat, so the same character limits
    /// apply.
    /// </summary>
    public ConnectorApiResult<string> ClientHeartBeat(string ConnectorId, string AppVersion)
    {
        var request = new RestRequest("client?ConnectorId=" + ConnectorId + "&AppVersion=" + AppVersion, Method.Get);

        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> UpdateAccountingCompanyList(List<AccountingCompanyModel> accountingCompanyModels)
    {
        var request = new RestRequest("accountingCompany/v2", Method.Post);
        request.AddBody(accountingCompanyModels);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> UpdateAccountingCompanyData(AccountingCompanyDataModel accountingCompanyDataModel)
    {
        var request = new RestRequest("accountingCompanyData", Method.Post);
        request.AddBody(accountingCompanyDataModel);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> UpdateAccountingDocumentStatus(List<AccountingUpdateDocumentStatusModel> accountingUpdateDocumentStatusModels)
    {
        var request = new RestRequest("accountingCompanyDocumentStatus", Method.Post);
        request.AddBody(accountingUpdateDocumentStatusModels);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> SendAccountingCompanySmartMatchingSample(AccountingCompanySmartMatchingSampleModel accountingCompanySmartMatchingSampleModel)
    {
        var request = new RestRequest("accountingCompanySmartMatchingSample", Method.Post);
        request.AddBody(accountingCompanySmartMatchingSampleModel);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<string> CreateLucaSession(ConnectorActionLucaSessionModel connectorActionLucaSessionModel)
    {
        var request = new RestRequest("lucaSession", Method.Post);
        request.AddBody(connectorActionLucaSessionModel);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    #region Operating Ledger

    public ConnectorApiResult<string> UpdateOperatingLedgerDocumentStatus(List<AccountingUpdateDocumentStatusModel> accountingUpdateDocumentStatusModels)
    {
        var request = new RestRequest("operatingLedgerDocumentStatus", Method.Post);
        request.AddBody(accountingUpdateDocumentStatusModels);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<List<OperatingLedgerDocumentModel>> GetOperatingLedgerDocuments(
        int UserAccountingCompanyId,
        DocumentStatusType? DocumentStatus = null,
        DateTime? StartDate = null,
        DateTime? EndDate = null,
        DocumentModuleType? ModuleType = null)
    {
        // Null filters still send empty parameters, e.g. "&DocumentStatus=&ModuleType=". Enums go
        // as numbers and dates as yyyy-MM-dd, dropping the time of day.
        var request = new RestRequest($"operatingLedgerDocument?" +
            $"UserAccountingCompanyId={UserAccountingCompanyId}" +
            $"&DocumentStatus={(DocumentStatus != null ? DocumentStatus.Value.ToString("d") : null)}" +
            $"&ModuleType={(ModuleType != null ? ModuleType.Value.ToString("d") : null)}" +
            $"&StartDate={(StartDate != null ? StartDate.Value.ToString("yyyy-MM-dd") : null)}" +
            $"&EndDate={(EndDate != null ? EndDate.Value.ToString("yyyy-MM-dd") : null)}", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<List<OperatingLedgerDocumentModel>>>(request);
        return GetResult(restResponse);
    }
    #endregion

    public ConnectorApiResult<List<AccountingCompanyDocumentModel>> GetAccountingDocuments(
        int UserAccountingCompanyId,
        DocumentStatusType? DocumentStatus = null,
        DateTime? StartDate = null,
        DateTime? EndDate = null,
        DocumentModuleType? ModuleType = null)
    {
        // Same query format as GetOperatingLedgerDocuments: empty parameters for null filters,
        // numeric enums, date-only values.
        var request = new RestRequest($"accountingCompanyDocument?" +
            $"UserAccountingCompanyId={UserAccountingCompanyId}" +
            $"&DocumentStatus={(DocumentStatus != null ? DocumentStatus.Value.ToString("d") : null)}" +
            $"&ModuleType={(ModuleType != null ? ModuleType.Value.ToString("d") : null)}" +
            $"&StartDate={(StartDate != null ? StartDate.Value.ToString("yyyy-MM-dd") : null)}" +
            $"&EndDate={(EndDate != null ? EndDate.Value.ToString("yyyy-MM-dd") : null)}", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<List<AccountingCompanyDocumentModel>>>(request);
        return GetResult(restResponse);
    }

    public ConnectorApiResult<List<CompanyCreateAccountModel>> GetAccountingAccountsToCreate(int UserAccountingCompanyId)
    {
        var request = new RestRequest($"accountingCompanyAccount?UserAccountingCompanyId={UserAccountingCompanyId}", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<List<CompanyCreateAccountModel>>>(request);
        return GetResult(restResponse);
    }

    /// <summary>
    /// Marks the action as received with a GET. Repeating it sends the same id again.
    /// </summary>
    public ConnectorApiResult<string> SetActionReceived(int ConnectorActionId)
    {
        var request = new RestRequest($"connectorAction?ConnectorActionId={ConnectorActionId}", Method.Get);
        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }

    public byte[] DownloadClient(ClientApplicationType applicationType)
    {
        // The client type is sent as its numeric enum value, not its name.
        var request = new RestRequest("downloadClient?ClientType=" + applicationType.ToString("d"), Method.Get);
        return downloaderClient.DownloadData(request);
    }

    public byte[] DownloadConnector()
    {
        var request = new RestRequest("downloadConnector", Method.Get);
        return downloaderClient.DownloadData(request);
    }

    public ConnectorApiResult<ConnectorMigrationInfoModel> GetMigrationInfo(
    string windows,
    string machineName,
    IEnumerable<string> connectorIds)
    {
        var request = new RestRequest("connectorMigration", Method.Get);

        // AddQueryParameter encodes values, unlike the hand-built URLs above.
        request.AddQueryParameter("windows", windows);
        request.AddQueryParameter("machineName", machineName);

        // The key repeats once per id, e.g. ids a and b give connectorIds=a&connectorIds=b. An
        // empty sequence sends no connectorIds key.
        foreach (var id in connectorIds)
            request.AddQueryParameter("connectorIds", id);

        var restResponse =
            restClient.Execute<ConnectorApiResult<ConnectorMigrationInfoModel>>(request);


        return GetResult(restResponse);
    }

    /// <summary>
    /// Streams straight to disk rather than buffering the package in memory. This goes through
    /// restClient, so the request carries the bearer token.
    /// </summary>
    public void DownloadMigrationMsi(string targetPath)
    {
        var request = new RestRequest("connectorMigration/msi", Method.Get);

        // A null stream becomes an IOException, so callers always get an exception rather than an
        // empty file.
        using var stream = restClient.DownloadStream(request)
                          ?? throw new IOException("Kurulum paketi indirilemedi");
        // The file is created only once a stream exists. File.Create truncates any existing file
        // at targetPath.
        using var fs = File.Create(targetPath);
        stream.CopyTo(fs);
    }

    public byte[] DownloadUpdater()
    {
        var request = new RestRequest("downloadUpdater", Method.Get);
        return downloaderClient.DownloadData(request);
    }

    public ConnectorApiResult<string> SendNotification(ConnectorNotificationRequestModel notificationRequestModel)
    {
        var request = new RestRequest("connectorNotification", Method.Post);
        request.AddBody(notificationRequestModel);

        var restResponse = restClient.Execute<ConnectorApiResult<string>>(request);
        return GetResult(restResponse);
    }
}
