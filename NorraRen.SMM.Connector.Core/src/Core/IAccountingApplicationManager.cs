using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Model;
using NorraRen.SMM.Connector.Model;
using System.Collections.Generic;

namespace NorraRen.SMM.Connector.Core.Core;

/// <summary>
/// Muhasebe program yöneticisi, her muhasebe programı için farklı implementasyon edilmelidir.
/// </summary>
public interface IAccountingApplicationManager
{
    /// <summary>
    /// Şirket listesini alır
    /// </summary>
    List<AccountingCompanyModel> GetAccountingCompanyList();
    /// <summary>
    /// Şirket toplu verilerini alır
    /// </summary>
    AccountingCompanyDataModel GetAccountingCompanyData(ConnectorActionAccountingModel connectorActionAccountingUpdateCompanyData);
    /// <summary>
    /// Fiş durum değişikliklerini alır.
    /// </summary>
    List<AccountingUpdateDocumentStatusModel> GetAccountingDocumentsStatusChanges(ConnectorActionAccountingSyncDocuments connectorActionAccountingSyncDocuments, List<AccountingCompanyDocumentModel> documents);
    /// <summary>
    /// İşletme defteri fiş durum değişikliklerini alır.
    /// </summary>
    List<AccountingUpdateDocumentStatusModel> GetOperatingLedgerDocumentsStatusChanges(ConnectorActionOperatingLedgerSyncDocuments connectorActionOperatingLedgerSyncDocuments, List<OperatingLedgerDocumentModel> documents);
    /// <summary>
    /// Muhasebe planında cari hesap oluşturur
    /// </summary>
    AccountingCompanyDataModel CreateAccountingLedgerAccount(ConnectorActionAccountingCreateCurrentInAccountingPlan connectorActionAccountingCreateCurrentInAccountingPlan);
    /// <summary>
    /// Hesap planında hesap oluşturur
    /// </summary>
    void CreateAccount(ConnectorActionAccountingModel connectorActionAccountingUpdateCompanyData, CompanyCreateAccountModel companyCreateAccountModel);
    /// <summary>
    /// Muhasebe fişini aktarır.
    /// </summary>
    void TransferAccountingDocument(ConnectorAppDocument document);

    /// <summary>
    /// Transfers several vouchers gathered in one DocumentGroupModel. TransferAccountingDocument is
    /// the single-voucher counterpart.
    /// </summary>
    void TransferAccountingDocumentGroup(DocumentGroupModel documentGroup);

    /// <summary>
    /// İşletme defteri fişini aktarır.
    /// </summary>
    void TransferOperatingLedgerDocument(ConnectorAppOperatingLedgerDocument document);
    /// <summary>
    /// Akıllı eşleştirme için örnek toplar
    /// </summary>
    AccountingCompanySmartMatchingSampleModel GetSmartMatchingSample(ConnectorActionSmartMatchingSampleCollect connectorActionSmartMatchingSampleCollect);
}
