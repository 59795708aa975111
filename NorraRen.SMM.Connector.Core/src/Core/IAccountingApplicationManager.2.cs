/*
 * Contract that each accounting-application adapter implements. It reads company lists and company
 * data, and compares caller-supplied documents against the application to report status changes.
 * It also transfers single documents, document groups and operating-ledger documents, creates
 * ledger accounts and collects smart-matching samples.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Model;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Core.Core
{
    public interface IAccountingApplicationManager
    {
        List<AccountingCompanyModel> GetAccountingCompanyList();
        AccountingCompanyDataModel GetAccountingCompanyData(ConnectorActionAccountingModel connectorActionAccountingUpdateCompanyData);
        /// <summary>
        /// Takes the sync action plus the caller's document list and returns status-change models;
        /// the list drives which documents are checked.
        /// </summary>
        List<AccountingUpdateDocumentStatusModel> GetAccountingDocumentsStatusChanges(ConnectorActionAccountingSyncDocuments connectorActionAccountingSyncDocuments, List<AccountingCompanyDocumentModel> documents);
        
        /// <summary>
        /// Returns nothing, so callers get no result value back from a transfer.
        /// </summary>
        void TransferAccountingDocument(ConnectorAppDocument document);
        void TransferAccountingDocumentGroup(DocumentGroupModel documentGroup);

        List<AccountingUpdateDocumentStatusModel> GetOperatingLedgerDocumentsStatusChanges(ConnectorActionOperatingLedgerSyncDocuments connectorActionOperatingLedgerSyncDocuments, List<OperatingLedgerDocumentModel> documents);
        
        void TransferOperatingLedgerDocument(ConnectorAppOperatingLedgerDocument document);

        /// <summary>
        /// Unlike CreateAccount, this returns company data, so the caller receives updated data
        /// after the account is created.
        /// </summary>
        AccountingCompanyDataModel CreateAccountingLedgerAccount(ConnectorActionAccountingCreateCurrentInAccountingPlan connectorActionAccountingCreateCurrentInAccountingPlan);

        void CreateAccount(ConnectorActionAccountingModel connectorActionAccountingUpdateCompanyData, CompanyCreateAccountModel companyCreateAccountModel);

        AccountingCompanySmartMatchingSampleModel GetSmartMatchingSample(ConnectorActionSmartMatchingSampleCollect connectorActionSmartMatchingSampleCollect);

    }
}
