/*
 * Moves the current worker's operating-ledger documents from the local connector database into the
 * accounting application, then reports the outcome to the remote API. Each run first transfers
 * every document in TransferToAccount state one at a time, marks it Transfered or TransferProblem,
 * and saves once. It then reloads each of those two states from the database and sends one status
 * update per state. Local rows are deleted only when that update succeeds, so rows from a failed
 * update stay in place for the next run.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace NorraRen.SMM.Connector.Core.Workers
{
    public class AppOperatingLedgerTransferWorker : WorkerBase
    {
        public AppOperatingLedgerTransferWorker(IServiceProvider services) : base(services)
        {
        }

        public override TimeSpan ServicePeriod
        {
            get
            {
                return TimeSpan.FromSeconds(5);
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            WorkerProvider workerProvider = Services.GetRequiredService<WorkerProvider>();
            var worker = workerProvider.GetCurrentWorker();

            ILogger<AppOperatingLedgerTransferWorker> _logger = Services.GetRequiredService<ILogger<AppOperatingLedgerTransferWorker>>();

            IDbContextFactory<ConnectorAppDbContext> connectorAppDbContextFactory = Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>();
            using ConnectorAppDbContext appDbContext = await connectorAppDbContextFactory.CreateDbContextAsync(cancellationToken);

            var connectorParameter = appDbContext.ConnectorParameters.FirstOrDefault();

            var accApplicationManager = Services.GetRequiredService<IAccountingApplicationManager>();

            AlleNixApiClient alleNixApiClient = new AlleNixApiClient(true);
            alleNixApiClient.SetAccessToken(worker.AccessToken);


            // Only rows owned by this worker that are waiting for transfer are loaded; ToList
            // materialises them so the loop can change the status of each tracked entity.
            var transferToAccountDocumentList = appDbContext.ConnectorAppOperatingLedgerDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.TransferToAccount).ToList();

            foreach (var document in transferToAccountDocumentList)
            {
                try
                {
                    // An exception is caught for each document separately, so one failure does not
                    // stop the rest; with three pending documents where the second throws, the
                    // first and third become Transfered and the second becomes TransferProblem.
                    accApplicationManager.TransferOperatingLedgerDocument(document);
                    document.DocumentStatus = DocumentStatusType.Transfered;
                    _logger.Log(LogLevel.Information, "Document transfered successfully -> " + document.UserInvoiceNumber);
                }
                catch (Exception e)
                {
                    document.DocumentStatus = DocumentStatusType.TransferProblem;
                    _logger.Log(LogLevel.Error, e, "Document transfering failed -> " + document.UserInvoiceNumber);
                }
            }

            // The status changes must be written before the next queries, because those queries
            // filter in the database, which would still show TransferToAccount without this save.
            appDbContext.SaveChanges();

            // This query also returns Transfered rows left from earlier runs whose status update
            // did not succeed.
            var transferedList = appDbContext.ConnectorAppOperatingLedgerDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.Transfered).ToList();
            if (transferedList.Count > 0)
            {
                // A missing receipt number is sent as an empty string and a missing receipt id as
                // 0.
                var transferResult = alleNixApiClient.UpdateOperatingLedgerDocumentStatus(transferedList.Select(o => new AccountingUpdateDocumentStatusModel()
                {
                    DocumentStatus = o.DocumentStatus,
                    Id = o.NorraRenId,
                    RefReceiptNumber = o.FisNo ?? "",
                    RefReceiptId = o.RefNo ?? 0
                }).ToList());

                // If the update fails, nothing is removed, so the same rows are sent again on the
                // next run.
                if (transferResult.IsSuccess)
                {
                    foreach (var item in transferedList)
                    {
                        appDbContext.ConnectorAppOperatingLedgerDocument.Remove(item);
                    }
                    appDbContext.SaveChanges();
                }
            }

            var transferProblemList = appDbContext.ConnectorAppOperatingLedgerDocument.Where(o => o.ConnectorWorkerId == worker.Id && o.DocumentStatus == DocumentStatusType.TransferProblem).ToList();
            if (transferProblemList.Count > 0)
            {
                // Problem documents are reported with status None rather than their own status,
                // and on success they are dropped locally in the same way as the transferred ones.
                var transferResult = alleNixApiClient.UpdateOperatingLedgerDocumentStatus(transferProblemList.Select(o => new AccountingUpdateDocumentStatusModel()
                {
                    DocumentStatus = DocumentStatusType.None,
                    Id = o.NorraRenId,
                    RefReceiptNumber = o.FisNo ?? "",
                    RefReceiptId = o.RefNo ?? 0
                }).ToList());

                if (transferResult.IsSuccess)
                {
                    foreach (var item in transferProblemList)
                    {
                        appDbContext.ConnectorAppOperatingLedgerDocument.Remove(item);
                    }
                    appDbContext.SaveChanges();
                }
            }
        }
    }
}
