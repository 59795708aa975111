/*
 * Moves the current worker's queued accounting documents into the accounting application, then
 * reports their outcome to the remote API. Each run transfers unmerged documents one at a time,
 * then groups the rest by merge key and reference fields and transfers each group as one unit. Any
 * failure marks the affected documents as Error. After saving, documents found in
 * WaitingRemoteStatus, then those in Error, are sent to the remote status endpoint. They are
 * removed locally only when that call succeeds, so unreported documents stay in the table and are
 * picked up again on a later run.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Model;
using NorraRen.SMM.Connector.Model;
using NorraRen.SMM.Connector.Model.Response;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace NorraRen.SMM.Connector.Core.Workers
{
    public class AppAccountingTransferWorker : WorkerBase
    {
        public AppAccountingTransferWorker(IServiceProvider services) : base(services)
        { }

        public override TimeSpan ServicePeriod => TimeSpan.FromSeconds(5);

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var provider = Services.GetRequiredService<WorkerProvider>();
            // The current worker supplies both the Id that scopes every query below and the access
            // token used for the remote status calls.
            var worker = provider.GetCurrentWorker();
            var _logger = Services.GetRequiredService<ILogger<AppAccountingTransferWorker>>();

            using var db = await Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>().CreateDbContextAsync(cancellationToken);

            var parameters = db.ConnectorParameters.FirstOrDefault();

            var appMgr = Services.GetRequiredService<IAccountingApplicationManager>();

            var client = new AlleNixApiClient(forProvider: true);
            client.SetAccessToken(worker.AccessToken);

            // An empty MergeKey means the document is transferred on its own. Only
            // WaitingRemoteTransfer documents are selected, so those already in Error or
            // WaitingRemoteStatus are not transferred again.
            var documents = db.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.WaitingRemoteTransfer && o.MergeKey == "").ToList();
            foreach (var document in documents)
            {
                try
                {
                    appMgr.TransferAccountingDocument(document);
                    _logger.LogInformation("Document transfered successfully -> " + document.UserInvoiceNumber);
                }
                catch (Exception ex)
                {
                    // The new status is only tracked at this point and is persisted by the
                    // SaveChanges after both loops. One failing document does not stop the rest of
                    // the loop.
                    document.DocumentStatus = DocumentStatusType.Error;
                    _logger.LogError(ex, "Document transfering failed -> " + document.UserInvoiceNumber);
                }
            }

            // ToList runs the query before GroupBy, so grouping happens in memory over the
            // eleven-field anonymous key. For example, two documents with the same MergeKey but
            // different ModuleType land in separate groups and are transferred separately.
            var documentGroups = db.ConnectorAppDocument
                .Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.WaitingRemoteTransfer && o.MergeKey != "")
                .ToList()
                .GroupBy(o => new
                {
                    o.NorraRenRefCompanyId,
                    o.NorraRenRefCompanyName,
                    o.NorraRenRefYear,
                    o.NorraRenRefDatabaseFolder,
                    o.NorraRenRefTableCode,
                    o.MergeKey,
                    o.MergeDescription,
                    o.MergeReceiptDate,
                    o.ZirveReceiptType,
                    o.ModuleType,
                    o.TransactionType
                })
                .Select(o => new DocumentGroupModel
                {
                    NorraRenRefCompanyId = o.Key.NorraRenRefCompanyId,
                    NorraRenRefCompanyName = o.Key.NorraRenRefCompanyName,
                    NorraRenRefCompanyYear = o.Key.NorraRenRefYear,
                    NorraRenRefDatabaseFolder = o.Key.NorraRenRefDatabaseFolder,
                    NorraRenRefTableCode = o.Key.NorraRenRefTableCode,
                    MergeKey = o.Key.MergeKey,
                    MergeDescription = o.Key.MergeDescription,
                    MergeReceiptDate = o.Key.MergeReceiptDate,
                    ZirveReceiptType = o.Key.ZirveReceiptType,
                    ModuleType = o.Key.ModuleType,
                    TransactionType = o.Key.TransactionType,
                    Documents = o.ToList()
                })
                .ToList();

            foreach (var documentGroup in documentGroups)
            {
                try
                {
                    appMgr.TransferAccountingDocumentGroup(documentGroup);
                    _logger.LogInformation("Document group transfered successfully");
                }
                catch (Exception ex)
                {
                    // A group is all or nothing: when its transfer throws, every member is marked
                    // Error.
                    foreach (var document in documentGroup.Documents)
                        document.DocumentStatus = DocumentStatusType.Error;

                    _logger.LogError(ex, "Document group transfering failed");
                }
            }

            // This single save persists the Error markings before the queries below read statuses
            // back from the database, so documents that failed in this run are included in the
            // error report.
            db.SaveChanges();

            var successDocuments = db.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id &&
                o.DocumentStatus == DocumentStatusType.WaitingRemoteStatus).ToList();
            if (successDocuments.Count > 0)
            {
                // A null FisNo is sent as an empty string and a null RefNo as 0. The status sent
                // is the one stored locally.
                var saved = client.UpdateAccountingDocumentStatus(successDocuments.Select(o => new AccountingUpdateDocumentStatusModel { DocumentStatus = o.DocumentStatus, Id = o.NorraRenId, RefReceiptNumber = o.FisNo ?? "", RefReceiptId = o.RefNo ?? 0 }).ToList()).IsSuccess;
                // If the remote call is not successful, nothing is removed and the same documents
                // are sent again on the next run.
                if (saved)
                {
                    foreach (var document in successDocuments)
                    {
                        db.ConnectorAppDocument.Remove(document);
                    }
                    db.SaveChanges();
                }
            }

            // This picks up documents marked Error in this run together with any left from earlier
            // runs whose report did not succeed.
            var errorDocuments = db.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id &&
                o.DocumentStatus == DocumentStatusType.Error).ToList();
            if (errorDocuments.Count > 0)
            {
                // Error documents are reported with their stored Error status.
                var saved = client.UpdateAccountingDocumentStatus(errorDocuments.Select(o => new AccountingUpdateDocumentStatusModel { DocumentStatus = o.DocumentStatus, Id = o.NorraRenId, RefReceiptNumber = o.FisNo ?? "", RefReceiptId = o.RefNo ?? 0 }).ToList()).IsSuccess;
                if (saved)
                {
                    foreach (var document in errorDocuments)
                    {
                        // Removal happens only after a successful report, so the local table holds
                        // only documents still to be transferred or reported.
                        db.ConnectorAppDocument.Remove(document);
                    }
                    db.SaveChanges();
                }
            }
        }
    }
}
