/*
 * Runs at most one queued connector action per call to DoWork, picked from those that belong to
 * the current worker and whose planned run time has passed. The action's name chooses a branch.
 * Some branches read data from the local accounting application through
 * IAccountingApplicationManager and push it through the API client, some pull documents from the
 * API into local tables, and one writes local session records. Each branch first turns the
 * action's stored argument text into a typed object with ConnectorActionManager.Create. A
 * successful run deletes the action row, and any exception reschedules it with a growing delay and
 * deletes it once it has run five times.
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
    /// Holds no state of its own; each DoWork call resolves its services, API client and database
    /// context afresh from the provider passed to WorkerBase.
    /// </summary>
    public class AppActionWorker(IServiceProvider services) : WorkerBase(services)
    {
        /// <summary>
        /// Two seconds is the period this worker reports to WorkerBase; since each call handles at
        /// most one action, a queue of n due actions needs at least n calls to drain.
        /// </summary>
        public override TimeSpan ServicePeriod => TimeSpan.FromSeconds(2);

        /// <summary>
        /// Authorises an API client with the current worker's access token, loads one due action,
        /// runs its branch and then either deletes the action or records the failed attempt. All
        /// branches share the one database context created here, so the removal and rescheduling
        /// saves also write anything a branch left pending in it.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // The worker's Id scopes both the action query and every row written below, and its
            // AccessToken authorises every API call in this method.
            var worker = Services.GetRequiredService<WorkerProvider>().GetCurrentWorker();
            var apiClient = new AlleNixApiClient(true);
            apiClient.SetAccessToken(worker.AccessToken);

            var logger = Services.GetRequiredService<ILogger<AppActionWorker>>();

            // The context is created per call and disposed when DoWork returns, so tracked
            // entities never carry over from one tick to the next.
            using var dbContext = await Services.GetRequiredService<IDbContextFactory<ConnectorAppDbContext>>().CreateDbContextAsync(cancellationToken);

            // Planned times are compared with local DateTime.Now, which matches how the catch
            // block below sets them. When several actions are due, one is taken per call, and no
            // ordering is requested, so which one comes first is left to the database.
            var action = dbContext.ConnectorAppAction.FirstOrDefault(o => o.ConnectorWorkerId == worker.Id && o.PlannedRunTime < DateTime.Now);
            // With no due action the tick does nothing, and the context is disposed.
            if (action != null)
            {
                try
                {
                    // This action's arguments carry a password and other credentials, so only its
                    // name is logged; every other action logs its raw argument text.
                    if (action.Action == "CreateLucaSession")
                    {
                        logger.Log(LogLevel.Information, $"Running action '{action.Action}'");
                    }
                    else
                    {
                        logger.Log(LogLevel.Information, $"Running action '{action.Action}' with arguments '{action.Arguments}'");
                    }

                    // Resolved once and shared by the branches; the document transfer branches and
                    // the session branch do not use it.
                    var accountingAppManager = Services.GetRequiredService<IAccountingApplicationManager>();

                    // Reads the company list from the local accounting application and sends it in
                    // one API call. A failed result is turned into an exception so that it reaches
                    // the retry logic in the catch block.
                    if (action.Action == "AccountingUpdateCompanyList")
                    {
                        var list = accountingAppManager.GetAccountingCompanyList();
                        var result = apiClient.UpdateAccountingCompanyList(list);
                        if (!result.IsSuccess)
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                        else
                        {
                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                    }
                    else if (action.Action == "AccountingUpdateCompanyData")
                    {
                        // If the stored argument text cannot be turned into the typed object, the
                        // exception counts as a failed attempt like any other.
                        var args = ConnectorActionManager.Create<ConnectorActionAccountingUpdateCompanyData>(action.Arguments);

                        var item = accountingAppManager.GetAccountingCompanyData(args);
                        var result = apiClient.UpdateAccountingCompanyData(item);

                        if (!result.IsSuccess)
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                        else
                        {
                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                    }
                    else if (action.Action == "AccountingTransferDocuments")
                    {
                        // Pulls only documents in Accepted status for the company named in the
                        // arguments and copies them, with their lines, into local tables.
                        var args = ConnectorActionManager.Create<ConnectorActionAccountingTransferDocuments>(action.Arguments);

                        var result = apiClient.GetAccountingDocuments(args.UserAccountingCompanyId, DocumentStatusType.Accepted);
                        if (result.IsSuccess)
                        {
                            foreach (var document in result.Data!)
                            {
                                // This skips documents already stored for this worker with the
                                // same NorraRenId, so repeating the action after a partial failure
                                // does not insert duplicates. The check queries the database, not
                                // pending additions, so duplicate ids within one response would
                                // both be added.
                                if (dbContext.ConnectorAppDocument.Any(o => o.ConnectorWorkerId == worker.Id && o.NorraRenId == document.Id))
                                    continue;


                                // Company, year, folder and table code come from the action
                                // arguments, and the rest comes from the API document. Null
                                // strings are stored as empty strings. The lines are built with
                                // ToList as children of the new document, so Add tracks them and
                                // they are inserted together with it.
                                dbContext.ConnectorAppDocument.Add(new ConnectorAppDocument
                                {
                                    ConnectorWorkerId = worker.Id,
                                    NorraRenRefCompanyId = args.UserAccountingCompanyId,
                                    NorraRenRefCompanyName = args.CompanyName,
                                    NorraRenRefYear = args.AccountingYear,
                                    DocumentStatus = document.DocumentStatus,
                                    ModuleType = document.ModuleType,
                                    TransactionType = document.TransactionType,
                                    CurrencyCode = document.CurrencyCode ?? "",
                                    TcVkn = document.TcVkn ?? "",
                                    Description = document.Description ?? "",
                                    DocumentDate = document.DocumentDate,
                                    ExchangeRate = document.ExchangeRate,
                                    NorraRenId = document.Id,
                                    ReceiptDate = document.ReceiptDate,
                                    ZirveReceiptType = document.ZirveReceiptType ?? "",
                                    GmsNetDocumentTypeId = document.GmsNetDocumentTypeId ?? "",
                                    NorraRenRefDatabaseFolder = args.RefDatabaseFolder ?? "",
                                    NorraRenRefTableCode = args.RefTableCode ?? "",
                                    RefDocumentNumber = document.RefDocumentNumber ?? "",
                                    UserInvoiceNumber = document.UserInvoiceNumber ?? "",
                                    MergeKey = document.MergeKey ?? "",
                                    MergeDescription = document.MergeDescription ?? "",
                                    MergeReceiptDate = document.MergeReceiptDate,
                                    ConnectorAppDocumentLines = document.Lines.Select(o => new ConnectorAppDocumentLine
                                    {
                                        A = o.A,
                                        B = o.B,
                                        Description = o.Description ?? "",
                                        HesapKodu = o.AccountCode ?? "",
                                        NorraRenId = o.Id,
                                        Quantity = o.Quantity,
                                        TaxKdvCode = o.TaxKdvCode ?? "",
                                        TaxPercent = o.TaxPercent,
                                        TaxKdvIsWitholding = o.TaxKdvIsWitholding,
                                        WithholdingTaxCode = o.WithholdingTaxCode ?? "",
                                        WithholdingTaxPercent = o.WithholdingTaxPercent,
                                        TransactionType = o.TransactionType,
                                        AccountingPlanId = o.RefAccountingPlanId,
                                        InventoryId = o.RefInventoryId ?? "",
                                    }).ToList()
                                });
                            }

                            // One save writes every new document and line from this response. If
                            // it throws a DbUpdateException, the catch block clears them from the
                            // tracker before rescheduling.
                            dbContext.SaveChanges();

                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                        else
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                    }
                    else if (action.Action == "OperatingLedgerTransferDocuments")
                    {
                        // Follows the accounting transfer branch, but reads operating ledger
                        // documents and stores amounts and Dbs codes instead of account and merge
                        // fields.
                        var args = ConnectorActionManager.Create<ConnectorActionOperatingLedgerTransferDocuments>(action.Arguments);

                        var result = apiClient.GetOperatingLedgerDocuments(args.UserAccountingCompanyId, DocumentStatusType.Accepted);
                        if (result.IsSuccess)
                        {
                            foreach (var document in result.Data!)
                            {
                                // This uses the same deduplication rule as for accounting
                                // documents, keyed on worker id and NorraRenId in the operating
                                // ledger table.
                                if (dbContext.ConnectorAppOperatingLedgerDocument.Any(o => o.ConnectorWorkerId == worker.Id && o.NorraRenId == document.Id))
                                    continue;


                                // As above, the reference fields come from the arguments and null
                                // strings become empty; each line carries its own amounts and tax
                                // percentages.
                                dbContext.ConnectorAppOperatingLedgerDocument.Add(new ConnectorAppOperatingLedgerDocument
                                {
                                    ConnectorWorkerId = worker.Id,
                                    NorraRenRefCompanyId = args.UserAccountingCompanyId,
                                    NorraRenRefCompanyName = args.CompanyName,
                                    NorraRenRefYear = args.AccountingYear,
                                    DocumentStatus = document.DocumentStatus,
                                    ModuleType = document.ModuleType,
                                    TransactionType = document.TransactionType,
                                    CurrencyCode = document.CurrencyCode ?? "",
                                    TcVkn = document.TcVkn ?? "",
                                    Description = document.Description ?? "",
                                    DocumentDate = document.DocumentDate,
                                    ExchangeRate = document.ExchangeRate,
                                    NorraRenId = document.Id,
                                    ReceiptDate = document.ReceiptDate,
                                    StoppageAmount = document.StoppageAmount,
                                    NorraRenRefDatabaseFolder = args.RefDatabaseFolder ?? "",
                                    BaseAmount = document.BaseAmount,
                                    InvoiceAmount = document.InvoiceAmount,
                                    KdvAmount = document.KdvAmount,
                                    NorraRenRefTableCode = args.RefTableCode ?? "",
                                    TotalAmount = document.TotalAmount,
                                    UserInvoiceNumber = document.UserInvoiceNumber ?? "",
                                    DbsDocumentTypeDbsCode = document.DbsDocumentTypeDbsCode,
                                    DbsSalesPurchaseTypeDbsCode = document.DbsSalesPurchaseTypeDbsCode,
                                    ConnectorAppOperatingLedgerDocumentLines = document.Lines.Select(o => new ConnectorAppOperatingLedgerDocumentLine
                                    {
                                        StoppageAmount = o.StoppageAmount,
                                        DbsRecordTypeDbsCode = o.DbsRecordTypeDbsCode,
                                        DbsRecordSubTypeDbsCode = o.DbsRecordSubTypeDbsCode,
                                        AppStoppageTaxCodeDescription = o.AppStoppageTaxCodeDescription ?? "",
                                        AppWithholdingTaxCodeDescription = o.AppWithholdingTaxCodeDescription ?? "",
                                        StoppageTaxPercent = o.StoppageTaxPercent,
                                        BaseAmount = o.BaseAmount,
                                        KdvAmount = o.KdvAmount,
                                        Quantity = o.Quantity,
                                        TaxKdvCode = o.TaxKdvCode ?? "",
                                        TaxKdvPercent = o.TaxKdvPercent,
                                        TotalAmount = o.TotalAmount,
                                        WithholdingTaxPercent = o.WithholdingTaxPercent,
                                    }).ToList()
                                });
                            }

                            // The whole batch is saved at once, so a failure here goes through the
                            // DbUpdateException path in the catch block.
                            dbContext.SaveChanges();

                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                        else
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                    }
                    else if (action.Action == "AccountingSyncDocuments")
                    {
                        // Compares remote documents for one calendar month with the local
                        // application and sends back status changes; nothing is stored locally.
                        var args = ConnectorActionManager.Create<ConnectorActionAccountingSyncDocuments>(action.Arguments);

                        // For Month 3 the range starts on the first of March and endDate is the
                        // first of April; for Month 12, AddMonths rolls over into January of the
                        // next year. A Month outside 1 to 12 makes the constructor throw, which
                        // counts as a failed attempt.
                        var startDate = new DateTime(args.AccountingYear, args.Month, 1);
                        var endDate = startDate.AddMonths(1);

                        // Unlike the transfer branch, this call passes null instead of Accepted
                        // and also sends the month range.
                        var result = apiClient.GetAccountingDocuments(args.UserAccountingCompanyId, null, startDate, endDate);
                        if (result.IsSuccess)
                        {
                            // The manager works out the status updates from the arguments and the
                            // fetched documents, and those updates are sent back in one call.
                            var updates = accountingAppManager.GetAccountingDocumentsStatusChanges(args, result.Data!);
                            var apiResult = apiClient.UpdateAccountingDocumentStatus(updates);
                            if (!apiResult.IsSuccess)
                            {
                                throw new Exception("Operation failed -> " + apiResult.ErrorMessage);
                            }
                            else
                            {
                                logger.Log(LogLevel.Information, "Action run successfully");
                            }
                        }
                        else
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                    }
                    else if (action.Action == "OperatingLedgerSyncDocuments")
                    {
                        // Uses the same month window and status-change flow as the accounting
                        // sync, applied to operating ledger documents.
                        var args = ConnectorActionManager.Create<ConnectorActionOperatingLedgerSyncDocuments>(action.Arguments);

                        var startDate = new DateTime(args.AccountingYear, args.Month, 1);
                        var endDate = startDate.AddMonths(1);

                        var result = apiClient.GetOperatingLedgerDocuments(args.UserAccountingCompanyId, null, startDate, endDate);
                        if (result.IsSuccess)
                        {
                            var updates = accountingAppManager.GetOperatingLedgerDocumentsStatusChanges(args, result.Data!);
                            var apiResult = apiClient.UpdateOperatingLedgerDocumentStatus(updates);
                            if (!apiResult.IsSuccess)
                            {
                                throw new Exception("Operation failed -> " + apiResult.ErrorMessage);
                            }
                            else
                            {
                                logger.Log(LogLevel.Information, "Action run successfully");
                            }
                        }
                        else
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                    }
                    else if (action.Action == "AccountingCreateCurrentInAccountingPlan")
                    {
                        // Creates the ledger account in the local application first, then re-reads
                        // the company data after that change and sends it through the API.
                        var args = ConnectorActionManager.Create<ConnectorActionAccountingCreateCurrentInAccountingPlan>(action.Arguments);

                        accountingAppManager.CreateAccountingLedgerAccount(args);

                        var item = accountingAppManager.GetAccountingCompanyData(args);
                        var result = apiClient.UpdateAccountingCompanyData(item);

                        if (!result.IsSuccess)
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                        else
                        {
                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                    }
                    else if (action.Action == "AccountingCreateAccounts")
                    {
                        var args = ConnectorActionManager.Create<ConnectorActionAccountingCreateAccounts>(action.Arguments);

                        // The API supplies the list of accounts to create, and a failed fetch
                        // stops the branch before any local change is made.
                        var accountsToCreate = apiClient.GetAccountingAccountsToCreate(args.UserAccountingCompanyId);
                        if (!accountsToCreate.IsSuccess)
                        {
                            throw new Exception("Operation failed -> " + accountsToCreate.ErrorMessage);
                        }

                        // Accounts are created one at a time. If one throws, this code does not
                        // undo the ones created before it, and the whole action is retried later.
                        foreach (var account in accountsToCreate.Data!)
                        {
                            accountingAppManager.CreateAccount(args, account);
                        }

                        // Company data is sent only after the loop has finished creating every
                        // account.
                        var item = accountingAppManager.GetAccountingCompanyData(args);
                        var result = apiClient.UpdateAccountingCompanyData(item);

                        if (!result.IsSuccess)
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                        else
                        {
                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                    }
                    else if (action.Action == "SmartMatchingSampleCollect")
                    {
                        // Collects a sample from the local application for the company in the
                        // arguments and sends it in one call.
                        var args = ConnectorActionManager.Create<ConnectorActionSmartMatchingSampleCollect>(action.Arguments);

                        var item = accountingAppManager.GetSmartMatchingSample(args);
                        var result = apiClient.SendAccountingCompanySmartMatchingSample(item);

                        if (!result.IsSuccess)
                        {
                            throw new Exception("Operation failed -> " + result.ErrorMessage);
                        }
                        else
                        {
                            logger.Log(LogLevel.Information, "Action run successfully");
                        }
                    }
                    else if (action.Action == "CreateLucaSession")
                    {
                        // Stores the credentials from the arguments as a new session row for this
                        // worker. This branch makes no API call and logs no success message.
                        var args = ConnectorActionManager.Create<ConnectorActionCreateLucaSession>(action.Arguments);

                        dbContext.ConnectorLucaSession.Add(new ConnectorLucaSession
                        {
                            ConnectorWorkerId = worker.Id,
                            CustomerNumber = args.CustomerNumber,
                            Password = args.Password,
                            Username = args.Username,
                            ApplicationKey = args.ApplicationKey
                        });
                        // This save is separate from the later save that removes the action.
                        dbContext.SaveChanges();
                    }
                    else
                    {
                        // Unknown action names go through the same retry path, so such an action
                        // is dropped after its fifth attempt.
                        throw new Exception($"{action.Action} yöntemi bilinmiyor.");
                    }

                    // Reached only when the branch did not throw. Removing the action here is what
                    // marks it done, so anything thrown before this line leaves it queued for
                    // another attempt.
                    dbContext.ConnectorAppAction.Remove(action);
                    dbContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    // A failed save leaves its rows pending in the context, and every save below would
                    // fail with them, so they are dropped and only the action is tracked again.
                    if (ex is DbUpdateException)
                    {
                        dbContext.ChangeTracker.Clear();
                        // Attach marks the action as unchanged, so the tracker saves only the
                        // RunCount and PlannedRunTime edits made next.
                        dbContext.ConnectorAppAction.Attach(action);
                    }
                    // Worked delays: after the first failure RunCount is 1 and the action waits 10
                    // seconds, after the second it waits 20, and after the fourth it waits 40;
                    // Math.Min keeps the delay at or below 300 seconds.
                    action.RunCount++;
                    int additionalSeconds = Math.Min(300, action.RunCount * 10);
                    action.PlannedRunTime = DateTime.Now.AddSeconds(additionalSeconds);
                    // This save and the one below run inside the catch block with no handler
                    // around them, so if either throws, the exception leaves DoWork and the error
                    // log below is not written.
                    dbContext.SaveChanges();

                    // On the fifth failure the new time is saved first and the row is then
                    // deleted, so an action runs at most five times.
                    if (action.RunCount >= 5) // maksimum işlem sayısı aşıldı, artık sildik.
                    {
                        dbContext.ConnectorAppAction.Remove(action);
                        dbContext.SaveChanges();
                    }

                    // Logged after rescheduling, so the exception, including any API error text
                    // wrapped above, is recorded once the attempt has already been counted.
                    logger.Log(LogLevel.Error, ex, "Operation failed");
                }
            }
        }
    }
}
