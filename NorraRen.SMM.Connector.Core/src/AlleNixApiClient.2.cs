/*
 * Wraps a remote connector REST API in synchronous methods built on two RestSharp clients:
 * restClient for JSON calls and downloaderClient for binary file downloads. The first constructor
 * reads both base URLs from the first ConnectorParameters row in the local database, while the
 * second takes them as arguments. Call SetAccessToken before any call that needs authorization,
 * because the bearer header is added only to restClient. Each API method builds a RestRequest,
 * runs Execute<ConnectorApiResult<T>>, and passes the response to GetResult, which turns non-OK
 * statuses into failure results. The download methods skip GetResult and return raw bytes.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.AspNetCore.SignalR.Protocol;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;

namespace NorraRen.SMM.Connector.Core
{
    public class AlleNixApiClient
    {



        /// <summary>
        /// Client for every JSON endpoint. It is the only client that carries the bearer header set
        /// by SetAccessToken.
        /// </summary>
        private RestClient restClient = null;

        /// <summary>
        /// Client for the download endpoints, with its own base URL. It never receives the
        /// Authorization header.
        /// </summary>
        private RestClient downloaderClient = null;

        /// <summary>
        /// When throwError is true, RestSharp throws on failed responses instead of returning them,
        /// so GetResult never sees a failure status. MaxTimeout 3600000 ms is one hour per request.
        /// </summary>
        public AlleNixApiClient(bool throwError = true)
        {
            // The context is disposed when the constructor ends, after the two URLs have been
            // read.
            using var ctx = DbContextFactory.Create();
            var param = ctx.ConnectorParameters.FirstOrDefault();
            var restClientOptions = new RestClientOptions(param.ApiUrl) { ThrowOnAnyError = throwError, MaxTimeout = 3600000 };
            restClient = new RestClient(restClientOptions);

            var downloaderClientOptions = new RestClientOptions(param.DownloadApiUrl) { ThrowOnAnyError = throwError, MaxTimeout = 3600000 };
            downloaderClient = new RestClient(downloaderClientOptions);
        }

        /// <summary>
        /// Unlike the database-backed constructor, the API client here does not set
        /// ThrowOnAnyError, so HTTP error statuses come back as responses and GetResult maps them.
        /// Only deserialization errors throw. The download client throws on any error.
        /// </summary>
        public AlleNixApiClient(string apiUrl, string downloadApiUrl)
        {
            var restClientOptions = new RestClientOptions(apiUrl) { MaxTimeout = 3600000, ThrowOnDeserializationError = true };
            restClient = new RestClient(restClientOptions);

            var downloaderClientOptions = new RestClientOptions(downloadApiUrl) { ThrowOnAnyError = true, MaxTimeout = 3600000 };
            downloaderClient = new RestClient(downloaderClientOptions);
        }

        /// <summary>
        /// Stored as a default header, so every later request on restClient sends it. This method
        /// does not affect downloaderClient.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            restClient.AddDefaultHeader("Authorization", "Bearer " + accessToken);
        }

        /// <summary>
        /// Only status 200 counts as success, and in that case the deserialized Data is returned
        /// unchanged. Any other code is a failure, including 201 or 204. A 401 gets IsUnauthorized
        /// set with a fixed message so callers can tell it apart. For other failures the response
        /// body becomes ErrorMessage; if there is no body, the message carries the numeric status
        /// and the request resource, for example "Status=0 Url=token" when no response arrived.
        /// </summary>
        public ConnectorApiResult<TResult> GetResult<TResult>(RestResponse<ConnectorApiResult<TResult>> restResponse) where TResult : class
        {
            if (restResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return restResponse.Data;
            }
            else
            {
                if (restResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return new ConnectorApiResult<TResult>() { IsSuccess = false, IsUnauthorized = true, ErrorMessage = "Bu işlem için yetkiniz bulunmuyor!" };
                }
                else
                {
                    return new ConnectorApiResult<TResult>() { IsSuccess = false, ErrorMessage = restResponse.Content != null ? restResponse.Content : "Sunucuyla bağlantı kurulamadı! Status=" + ((int)restResponse.StatusCode) + " Url=" + restResponse.Request.Resource }; ;
                }
            }
        }

        /// <summary>
        /// Posts the login model as the request body to the token resource. This method does not
        /// install the returned value; the caller must pass it to SetAccessToken.
        /// </summary>
        public ConnectorApiResult<string> GetAccessToken(ConnectorLoginRequestModel loginRequestModel)
        {

            var request = new RestRequest("token", Method.Post).AddBody(loginRequestModel);

            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        /// <summary>
        /// Uses the same token resource as GetAccessToken, but with GET, so it checks whatever
        /// bearer header restClient currently sends.
        /// </summary>
        public ConnectorApiResult<string> ValidateAccessToken()
        {
            var request = new RestRequest("token", Method.Get);

            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }

        public ConnectorApiResult<AppUserInfoDto> GetUserInfo()
        {
            var request = new RestRequest("userInfo", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<AppUserInfoDto>>(request);
            return GetResult<AppUserInfoDto>(result);
        }

        public ConnectorApiResult<ConnectorInfoModel> GetConnectorInfo()
        {
            var request = new RestRequest("connectorInfo", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<ConnectorInfoModel>>(request);
            return GetResult<ConnectorInfoModel>(result);
        }


        public ConnectorApiResult<ConnectorClientInfoModel> GetConnectorClientInfo(ConnectorClientInfoRequestModel connectorClientInfoRequest)
        {
            var request = new RestRequest("connectorClient", Method.Post).AddBody(connectorClientInfoRequest);
            var result = restClient.Execute<ConnectorApiResult<ConnectorClientInfoModel>>(request);
            return GetResult<ConnectorClientInfoModel>(result);
        }

        /// <summary>
        /// Shares the connectorClient resource with GetConnectorClientInfo: POST registers or
        /// queries the client, and this GET with query parameters reports the heartbeat.
        /// </summary>
        public ConnectorApiResult<string> ConnectorClientHeartBeat(string ConnectorId, string WorkerVersion, string ClientVersion)
        {
            var request = new RestRequest($"connectorClient?ConnectorId={ConnectorId}&WorkerVersion={WorkerVersion}&ClientVersion={ClientVersion}", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        /// <summary>
        /// The delete is requested with GET, with the id carried in the query string.
        /// </summary>
        public ConnectorApiResult<string> DeleteConnectorClient(string ConnectorId)
        {
            var request = new RestRequest("deleteConnectorClient?ConnectorId=" + ConnectorId, Method.Get);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        /// <summary>
        /// Pairs with ClientHeartBeat on the client resource, in the same POST and GET pattern as
        /// the connectorClient pair.
        /// </summary>
        public ConnectorApiResult<ConnectorInfoResult> GetClientInfo(ConnectorInfoRequestModel connectorClientInfoRequest)
        {
            var request = new RestRequest("client", Method.Post).AddBody(connectorClientInfoRequest);
            var result = restClient.Execute<ConnectorApiResult<ConnectorInfoResult>>(request);
            return GetResult<ConnectorInfoResult>(result);
        }

        public ConnectorApiResult<string> ClientHeartBeat(string ConnectorId, string AppVersion)
        {
            var request = new RestRequest("client?ConnectorId=" + ConnectorId + "&AppVersion=" + AppVersion, Method.Get);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        /// <summary>
        /// The whole list is sent as one JSON array body in a single request.
        /// </summary>
        public ConnectorApiResult<string> UpdateAccountingCompanyList(List<AccountingCompanyModel> accountingCompanyModels)
        {
            var request = new RestRequest("accountingCompany", Method.Post).AddBody(accountingCompanyModels);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        public ConnectorApiResult<string> UpdateAccountingCompanyData(AccountingCompanyDataModel accountingCompanyDataModel)
        {
            var request = new RestRequest("accountingCompanyData", Method.Post).AddBody(accountingCompanyDataModel);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }

        /// <summary>
        /// Takes the same status model list as UpdateOperatingLedgerDocumentStatus but posts to the
        /// accounting document resource.
        /// </summary>
        public ConnectorApiResult<string> UpdateAccountingDocumentStatus(List<AccountingUpdateDocumentStatusModel> accountingUpdateDocumentStatusModels)
        {
            var request = new RestRequest("accountingCompanyDocumentStatus", Method.Post).AddBody(accountingUpdateDocumentStatusModels);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        public ConnectorApiResult<string> SendAccountingCompanySmartMatchingSample(AccountingCompanySmartMatchingSampleModel accountingCompanySmartMatchingSampleModel)
        {
            var request = new RestRequest("accountingCompanySmartMatchingSample", Method.Post).AddBody(accountingCompanySmartMatchingSampleModel);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        /// <summary>
        /// Posts the session model and returns only the string result from the wrapper.
        /// </summary>
        public ConnectorApiResult<string> CreateLucaSession(ConnectorActionLucaSessionModel connectorActionLucaSessionModel)
        {
            var request = new RestRequest("lucaSession", Method.Post).AddBody(connectorActionLucaSessionModel);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }

        public ConnectorApiResult<string> UpdateOperatingLedgerDocumentStatus(List<AccountingUpdateDocumentStatusModel> accountingUpdateDocumentStatusModels)
        {
            var request = new RestRequest("operatingLedgerDocumentStatus", Method.Post).AddBody(accountingUpdateDocumentStatusModels);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }

        /// <summary>
        /// Null filters still appear in the query with empty values, because ?. gives null and
        /// interpolation writes nothing, for example "DocumentStatus=&amp;ModuleType=". Enum
        /// filters are sent as their numeric value through format "d", and dates as year-month-day
        /// with no time.
        /// </summary>
        public ConnectorApiResult<List<OperatingLedgerDocumentModel>> GetOperatingLedgerDocuments(int UserAccountingCompanyId, DocumentStatusType? DocumentStatus = null, DateTime? StartDate = null, DateTime? EndDate = null, DocumentModuleType? ModuleType = null)
        {
            var request = new RestRequest($"operatingLedgerDocument?UserAccountingCompanyId={UserAccountingCompanyId}&DocumentStatus={DocumentStatus?.ToString("d")}&ModuleType={ModuleType?.ToString("d")}&StartDate={StartDate?.ToString("yyyy-MM-dd")}&EndDate={EndDate?.ToString("yyyy-MM-dd")}", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<List<OperatingLedgerDocumentModel>>>(request);
            return GetResult<List<OperatingLedgerDocumentModel>>(result);
        }


        /// <summary>
        /// Builds the same query shape as GetOperatingLedgerDocuments, against the accounting
        /// document resource and model.
        /// </summary>
        public ConnectorApiResult<List<AccountingCompanyDocumentModel>> GetAccountingDocuments(int UserAccountingCompanyId, DocumentStatusType? DocumentStatus = null, DateTime? StartDate = null, DateTime? EndDate = null, DocumentModuleType? ModuleType = null)
        {
            var request = new RestRequest($"accountingCompanyDocument?UserAccountingCompanyId={UserAccountingCompanyId}&DocumentStatus={DocumentStatus?.ToString("d")}&ModuleType={ModuleType?.ToString("d")}&StartDate={StartDate?.ToString("yyyy-MM-dd")}&EndDate={EndDate?.ToString("yyyy-MM-dd")}", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<List<AccountingCompanyDocumentModel>>>(request);
            return GetResult<List<AccountingCompanyDocumentModel>>(result);
        }

        /// <summary>
        /// Fetches, for one company id, the list of accounts the server expects to be created.
        /// </summary>
        public ConnectorApiResult<List<CompanyCreateAccountModel>> GetAccountingAccountsToCreate(int UserAccountingCompanyId)
        {
            var request = new RestRequest($"accountingCompanyAccount?UserAccountingCompanyId={UserAccountingCompanyId}", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<List<CompanyCreateAccountModel>>>(request);
            return GetResult<List<CompanyCreateAccountModel>>(result);

        }

        /// <summary>
        /// Marks one connector action as received with a GET request carrying the action id.
        /// </summary>
        public ConnectorApiResult<string> SetActionReceived(int ConnectorActionId)
        {
            var request = new RestRequest($"connectorAction?ConnectorActionId={ConnectorActionId}", Method.Get);
            var result = restClient.Execute<ConnectorApiResult<string>>(request);
            return GetResult<string>(result);
        }


        /// <summary>
        /// The client type is sent as the enum's integer value. The bytes come back without a
        /// ConnectorApiResult wrapper or GetResult check, so failures depend on the download
        /// client's ThrowOnAnyError setting.
        /// </summary>
        public byte[] DownloadClient(ClientApplicationType applicationType)
        {

            var request = new RestRequest("downloadClient?ClientType=" + ((int)applicationType).ToString(), Method.Get);
            return downloaderClient.DownloadData(request);
        }

        /// <summary>
        /// Fetches the connector package as raw bytes through downloaderClient, with no request
        /// parameters.
        /// </summary>
        public byte[] DownloadConnector()
        {

            var request = new RestRequest("downloadConnector", Method.Get);
            return downloaderClient.DownloadData(request);
        }


        /// <summary>
        /// Same pattern as DownloadConnector, against the downloadUpdater resource.
        /// </summary>
        public byte[] DownloadUpdater()
        {

            var request = new RestRequest("downloadUpdater", Method.Get);
            return downloaderClient.DownloadData(request);
        }



    }

}
