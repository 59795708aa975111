/*
 * Each run retries this worker's local operating-ledger documents in IsTransferingFailed status
 * through the accounting application manager, then reports results to the remote API and removes
 * the rows the API accepted. Status moves one way: IsTransferingFailed becomes IsTransfered on
 * success or Deleted on an exception, and both later states are sent to the API in separate
 * batches. A row is removed locally only after its batch call succeeds, so rows from a failed call
 * stay and are sent again on the next cycle. Every query is limited to the current worker's Id and
 * shares one context that lives for the whole run.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace NorraRen.SMM.Connector.Core.Workers
{
    /// <summary>
    /// NORRAREN sisteminde işlenmiş (bekleyen) işletme hesabı fişlerini Mikro'ya yazan, 
    /// durumlarını raporlayan ve temizleyen arka plan işçisi.
    /// </summary>
    public class AppOperatingLedgerTransferWorker : WorkerBase
    {
        /// <summary>
        /// Parametreleri okunacak WorkerProvider,ILogger ve DbContext erişimini sağlayan yapılandırıcı.
        /// </summary>
        public AppOperatingLedgerTransferWorker(IServiceProvider services) : base(services)
        {

        }
        /// <summary>
        /// With a 5-second period, any rows left behind by a failed status call are resent within
        /// seconds.
        /// </summary>
        public override TimeSpan ServicePeriod => TimeSpan.FromSeconds(5); // 5 saniyede bir otomatik çalışacağı süre

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            WorkerProvider workerProvider = Services.GetRequiredService<WorkerProvider>();
            ConnectorWorker worker = workerProvider.GetCurrentWorker();

            ILogger<AppOperatingLedgerTransferWorker> _logger = Services.GetRequiredService<ILogger<AppOperatingLedgerTransferWorker>>();
            var contextFactory = Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>();
            using ConnectorAppDbContext connectorDbContext = await contextFactory.CreateDbContextAsync(cancellationToken);
            ConnectorParameters? connectorSettings = connectorDbContext.ConnectorParameters.FirstOrDefault();


            IAccountingApplicationManager iAccountingApplicationManager = Services.GetRequiredService<IAccountingApplicationManager>();
            // A new client is built on every run and authorized with the access token of the
            // worker returned above.
            AlleNixApiClient iSmmApiClient = new AlleNixApiClient(true);
            iSmmApiClient.SetAccessToken(worker.AccessToken);


            // ToList loads the rows as tracked entities, so the status changes made in the loop
            // are saved by the later SaveChanges.
            var dataTransferingFails = connectorDbContext
                .ConnectorAppOperatingLedgerDocument
                .Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.IsTransferingFailed).ToList();
            foreach (var dataTransferingFail in dataTransferingFails)
            {
                // Each document has its own try block, so one failing transfer does not stop the
                // others.
                try
                {
                    iAccountingApplicationManager.TransferOperatingLedgerDocument(dataTransferingFail);
                    dataTransferingFail.DocumentStatus = DocumentStatusType.IsTransfered;
                    
                    _logger.LogInformation($"Document transfered successfully -> {dataTransferingFail.UserInvoiceNumber}");
                }
                catch (Exception ex)
                {
                    // A failed transfer goes to Deleted rather than staying in
                    // IsTransferingFailed, so it is not retried; the last block reports it to the
                    // API as NotTransferred.
                    dataTransferingFail.DocumentStatus = DocumentStatusType.Deleted;
                    _logger.LogError(ex,  $"Document transfering failed -> {dataTransferingFail.UserInvoiceNumber}");
                }

            }
            // The status changes must be saved here because the next two queries read status from
            // the database, not from tracked entities; without this save, documents changed in
            // this run would not be picked up until the next cycle.
            connectorDbContext.SaveChanges();

            var transferredDocuments = connectorDbContext
                .ConnectorAppOperatingLedgerDocument
                .Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.IsTransfered).ToList();
            if (transferredDocuments.Count > 0)
            {
                // The API receives the local status; a null FisNo is sent as an empty string and a
                // null RefNo as 0.
                if (iSmmApiClient.UpdateOperatingLedgerDocumentStatus(transferredDocuments.Select(o => new
                AccountingUpdateDocumentStatusModel()
                {
                    DocumentStatus = o.DocumentStatus,
                    Id = o.NorraRenId,
                    RefReceiptNumber = o.FisNo ?? "",
                    RefReceiptId = o.RefNo ?? 0,

                }).ToList()).IsSuccess)
                {
                    // These rows are removed only when the whole batch call succeeds; otherwise
                    // they stay IsTransfered and the batch is sent again next cycle.
                    foreach (var transferredDocument in transferredDocuments)
                    {
                        connectorDbContext.ConnectorAppOperatingLedgerDocument.Remove(transferredDocument);
                    }
                    connectorDbContext.SaveChanges();
                }
            }

            var deletedTransferredDocuments = connectorDbContext
                 .ConnectorAppOperatingLedgerDocument
                 .Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.Deleted).ToList();
            if (deletedTransferredDocuments.Count > 0)
            {
                // Deleted rows are reported with a fixed NotTransferred status instead of their
                // own local status.
                if (iSmmApiClient.UpdateOperatingLedgerDocumentStatus(deletedTransferredDocuments.Select(o => new AccountingUpdateDocumentStatusModel()
                {
                    DocumentStatus = DocumentStatusType.NotTransferred,
                    Id = o.NorraRenId,
                    RefReceiptNumber = o.FisNo ?? "",
                    RefReceiptId = o.RefNo ?? 0,

                }).ToList()).IsSuccess)
                {
                    foreach (var deleteTransferredDocument in deletedTransferredDocuments)
                    {
                        connectorDbContext.ConnectorAppOperatingLedgerDocument.Remove(deleteTransferredDocument);
                    }
                    connectorDbContext.SaveChanges();
                }
            }
        }
    }
}
