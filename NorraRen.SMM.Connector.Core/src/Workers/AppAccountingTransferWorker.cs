/*
 * Each run takes this worker's extracted connector documents, sends them to the accounting
 * application through IAccountingApplicationManager, then reports the outcome to the remote API
 * and deletes the local rows. Documents with an empty MergeKey are transferred one by one. The
 * rest are grouped and transferred as one unit per group. Failures are recorded in memory and
 * saved as TransfereFailed before the two reporting passes. Rows whose report call does not
 * succeed remain in the table, so a later run reports them again.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Model;
using NorraRen.SMM.Connector.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace NorraRen.SMM.Connector.Core.Workers
{
    public class AppAccountingTransferWorker : WorkerBase
    {
        public AppAccountingTransferWorker(IServiceProvider services) : base(services)
        {

        }

        public override TimeSpan ServicePeriod => TimeSpan.FromSeconds(5);

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var workerProvider = Services.GetRequiredService<WorkerProvider>();
            var worker = workerProvider.GetCurrentWorker();
            var _logger = Services.GetRequiredService<ILogger<AppAccountingTransferWorker>>();
            var dbFactory = Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>();
            using var dbContext = await dbFactory.CreateDbContextAsync(cancellationToken);

            var connectorParameter = dbContext.ConnectorParameters.FirstOrDefault();
            var accountingManager = Services.GetRequiredService<IAccountingApplicationManager>();
            var smmClient = new AlleNixApiClient(true);
            smmClient.SetAccessToken(worker.AccessToken);

            // An empty MergeKey marks a document that is transferred alone. Only Extracted rows
            // are picked up, so rows already failed or succeeded are not sent again.
            var documents = dbContext.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.Extracted && o.MergeKey == "").ToList();
            // Keyed by local document Id and kept only for this run, so failed rows left over from
            // an earlier run are reported with an empty error message.
            var transferErrors = new Dictionary<int, string>();

            foreach (var document in documents)
            {
                try
                {
                    // If this throws, the catch below marks the document failed. Otherwise its
                    // status is whatever the manager leaves on it.
                    accountingManager.TransferAccountingDocument(document);
                    _logger.LogInformation("Document transfered successfully -> " + document.UserInvoiceNumber);
                }
                catch (Exception ex)
                {
                    document.DocumentStatus = DocumentStatusType.TransfereFailed;
                    transferErrors[document.Id] = ex.Message ?? "";
                    _logger.LogError(ex, "Document transfering failed -> " + document.UserInvoiceNumber);
                }
            }

            // Grouping runs in memory after ToList. Documents share a group only if all thirteen
            // key fields are equal. For example, the same company, year, MergeKey and receipt date
            // but a different TransactionType gives two groups.
            var documentGroups = dbContext.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.Extracted && o.MergeKey != "").ToList()
            .GroupBy(o => new { o.NorraRenRefCompanyId, o.NorraRenRefCompanyName, o.NorraRenRefYear, o.NorraRenRefDatabaseFolder, o.NorraRenRefTableCode, o.MergeKey, o.MergeDescription, o.MergeReceiptDate, o.ZirveReceiptType, o.OrkaDocumentTypeId, o.OrkaKdvDocumentTypeId, o.ModuleType, o.TransactionType }).Select(o => new DocumentGroupModel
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
                OrkaDocumentTypeId = o.Key.OrkaDocumentTypeId,
                OrkaKdvDocumentTypeId = o.Key.OrkaKdvDocumentTypeId,
                ModuleType = o.Key.ModuleType,
                TransactionType = o.Key.TransactionType,
                Documents = o.ToList()
            }).ToList();

            foreach (var documentGroup in documentGroups)
            {
                try
                {
                    accountingManager.TransferAccountingDocumentGroup(documentGroup);
                    _logger.LogInformation("Document group transfered successfully");
                }
                catch (Exception ex)
                {
                    // The group is transferred as a unit, so one exception marks every member
                    // failed with the same message.
                    foreach (var doc in documentGroup.Documents)
                    {
                        doc.DocumentStatus = DocumentStatusType.TransfereFailed;
                        transferErrors[doc.Id] = ex.Message ?? "";
                    }
                    _logger.LogError(ex, "Document group transfering failed");
                }
            }

            // The status changes made above must be saved before the queries below, because those
            // queries read statuses from the database.
            dbContext.SaveChanges();

            // Whichever rows now hold TransferSucceed are reported together, including rows left
            // from earlier runs whose report failed.
            var updateDocuments = dbContext.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.TransferSucceed).ToList();

            if (updateDocuments.Count > 0)
            {
                // The row's DocumentStatus is sent as is, which the filter above makes
                // TransferSucceed.
                var res = smmClient.UpdateAccountingDocumentStatus(updateDocuments.Select(o => new AccountingUpdateDocumentStatusModel
                {
                    DocumentStatus = o.DocumentStatus,
                    Id = o.NorraRenId,
                    RefReceiptNumber = o.FisNo ?? "",
                    RefReceiptId = o.RefNo ?? 0
                }).ToList());
                // Local rows are deleted only after the API accepts the report. If it does not,
                // they stay and are sent again on a later run.
                if (res.IsSuccess)
                {
                    foreach (var document in updateDocuments)
                    {
                        dbContext.ConnectorAppDocument.Remove(document);
                    }
                    dbContext.SaveChanges();
                }
            }

            var failedDocuments = dbContext.ConnectorAppDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.TransfereFailed).ToList();
            if (failedDocuments.Count > 0)
            {
                var failRes = smmClient.UpdateAccountingDocumentStatus(failedDocuments.Select(o => new AccountingUpdateDocumentStatusModel
                {
                    DocumentStatus = DocumentStatusType.TransfereFailed,
                    Id = o.NorraRenId,
                    RefReceiptNumber = o.FisNo ?? "",
                    RefReceiptId = o.RefNo ?? 0,
                    ErrorMessage = transferErrors.TryGetValue(o.Id, out var errMsg) ? errMsg : ""
                }).ToList());
                // As with the success pass, failed rows are removed only after the report is
                // accepted.
                if (failRes.IsSuccess)
                {
                    foreach (var document in failedDocuments)
                    {
                        dbContext.ConnectorAppDocument.Remove(document);
                    }
                    dbContext.SaveChanges();
                }
            }
        }
    }
}
