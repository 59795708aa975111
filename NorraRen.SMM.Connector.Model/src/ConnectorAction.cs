using System;

namespace NorraRen.SMM.Connector.Model
{
    /// <summary>
    /// These constants are the action names matched as strings on both sides; renaming a value
    /// breaks existing senders and receivers.
    /// </summary>
    public class AppConnectorActions
    {
        /// <summary>
        /// Genel amaçlı bağlantı işlemlerinde kullanılan,Firma bilgilerini okuyacak ve SMM Muhasebeye ekleyecek
        /// </summary>
        public const string UpdateCompanyList = "UpdateCompanyList";

        /// <summary>
        /// Genel amaçlı bağlantı işlemlerinde kullanılan Hesap planını okuyacak ve SMM Muhasebeye ekleyecek
        /// </summary>
        public const string UpdateCompanyData = "UpdateCompanyData";

        /// <summary>
        /// Genel amaçlı bağlantı işlemlerinde kullanılan SMM Muhasebe den veri alacak ve yazılımdaki firmalara kaydedecek
        /// </summary>
        public const string CreateAccounts = "CreateAccounts";

        /// <summary>
        /// Genel amaçlı bağlantı işlemlerinde kullanılan SMM Muhasebe den veri alacak ve Yazılıma Gönderecek
        /// </summary>
        public const string TransferDocuments = "TransferDocuments";

        /// <summary>
        /// Genel amaçlı bağlantı işlemlerinde kullanılan Yazılımdaki Belgeleri SMM Muhasebeye aktaracak
        /// </summary>
        public const string SyncDocuments = "SyncDocuments";

        /// <summary>
        /// Accounting Only
        /// </summary>
        public const string CreateCurrentInAccountingPlan = "CreateCurrentInAccountingPlan";


        /// <summary>
        /// Muhasebe Bürolarının Kullandığı, Firma bilgilerini okuyacak ve SMM Muhasebeye ekleyecek
        /// </summary>
        public const string AccountingUpdateCompanyList = "AccountingUpdateCompanyList";

        /// <summary>
        /// Muhasebe Bürolarının Kullandığı Hesap planını okuyacak ve SMM Muhasebeye ekleyecek
        /// </summary>
        public const string AccountingUpdateCompanyData = "AccountingUpdateCompanyData";

        /// <summary>
        /// Muhasebe Bürolarının Kullandığı SMM Muhasebe den veri alacak ve yazılımdaki firmalara kaydedecek
        /// </summary>
        public const string AccountingCreateAccounts = "AccountingCreateAccounts";

        /// <summary>
        /// Muhasebe Bürolarının Kullandığı SMM Muhasebe den veri alacak ve Yazılıma Gönderecek
        /// </summary>
        public const string AccountingTransferDocuments = "AccountingTransferDocuments";

        /// <summary>
        /// Muhasebe Bürolarının Kullandığı Yazılımdaki Belgeleri SMM Muhasebeye aktaracak
        /// </summary>
        public const string AccountingSyncDocuments = "AccountingSyncDocuments";

        /// <summary>
        /// Accounting Only
        /// </summary>
        public const string AccountingCreateCurrentInAccountingPlan = "AccountingCreateCurrentInAccountingPlan";


        //Only Accounting Company
        public const string SmartMatchingSampleCollect = "SmartMatchingSampleCollect";


        //Special
        public const string CreateLucaSession = "CreateLucaSession";

        //Operating Ledger Mükellefler
        public const string OperatingLedgerTransferDocuments = "OperatingLedgerTransferDocuments";
        /// <summary>
        /// Each action name pairs with the ConnectorAction payload type of the matching name below.
        /// </summary>
        public const string OperatingLedgerSyncDocuments = "OperatingLedgerSyncDocuments";
    }
    /// <summary>
    /// Generic envelope: Action selects the handler and Data carries the payload, which may be null
    /// for actions that need no input.
    /// </summary>
    public class ConnectorAction<TModel>
    {
        public string? Action { get; set; }
        public TModel? Data { get; set; }
    }

    /// <summary>
    /// Shared base for accounting-office action payloads; derived types add only what their action
    /// needs.
    /// </summary>
    public class ConnectorActionAccountingModel
    {
        public int UserAccountingCompanyId { get; set; }

        //Firma Bilgileri
        public string? CompanyName { get; set; }
        public int AccountingYear { get; set; }

        public string? RefDatabaseFolder { get; set; }
        public string? RefTableCode { get; set; }
        /// <summary>
        /// RefCompanyId is non-nullable unlike the other Ref fields, yet has no default, so it can
        /// still be null after deserialization.
        /// </summary>
        public string RefCompanyId { get; set; }
    }
    public class ConnectorActionAccountingSyncDocuments : ConnectorActionAccountingModel
    {
        /// <summary>
        /// Month is an integer here, while the Zirve sync payload carries it as a nullable string;
        /// the two must be converted differently.
        /// </summary>
        public int Month { get; set; }
    }
    public class ConnectorActionOperatingLedgerSyncDocuments : ConnectorActionAccountingModel
    {
        public int Month { get; set; }
    }
    public class ConnectorActionSmartMatchingSampleCollect : ConnectorActionAccountingModel
    {
        /// <summary>
        /// The sample is collected between StartDate and EndDate; the range is not checked here.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// Carries login data in plain strings; avoid logging this payload.
    /// </summary>
    public class ConnectorActionCreateLucaSession
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string CustomerNumber { get; set; }
        public string ApplicationKey { get; set; }
    }
    public class ConnectorActionAccountingUpdateCompanyData : ConnectorActionAccountingModel
    {

    }
    public class ConnectorActionAccountingCreateAccounts : ConnectorActionAccountingModel
    {

    }
    public class ConnectorActionOperatingLedgerTransferDocuments : ConnectorActionAccountingModel
    {

    }
    public class ConnectorActionAccountingTransferDocuments : ConnectorActionAccountingModel
    {

    }
    /// <summary>
    /// Empty payload types still exist so every action has its own Data type.
    /// </summary>
    public class ConnectorActionAccountingUpdateCompanyList
    {

    }
    public class ConnectorActionAccountingCreateCurrentInAccountingPlan : ConnectorActionAccountingModel
    {

        public string? AccountCode { get; set; }
        public string? CurrentTcVkn { get; set; }
        public string? CurrentNameAlias { get; set; }
    }

    public class ConnectorActionGmsNetModel
    {
        public int UserGmsNetCompanyId { get; set; }

        /// <summary>
        /// GmsNet payload field names keep the desktop program's own naming.
        /// </summary>
        public string? VeritabaniKlasor { get; set; }
        public string? TabloKodu { get; set; }
        public int Yil { get; set; }
    }

    public class ConnectorActionGmsNetUpdateCompanyList
    {
    }
    public class ConnectorActionGmsNetUpdateCompanyData : ConnectorActionGmsNetModel
    {

    }
    public class ConnectorActionGmsNetCreateAccounts : ConnectorActionGmsNetModel
    {
    }
    public class ConnectorActionGmsNetTransferDocuments : ConnectorActionGmsNetModel
    {

    }
    public class ConnectorActionGmsNetSyncDocuments : ConnectorActionGmsNetModel
    {
        public int Month { get; set; }
    }
    /// <summary>
    /// TimeStamp is kept as a string, passed on as received without parsing.
    /// </summary>
    public class ConnectorActionLucaSessionModel
    {
        public string Session { get; set; }
        public string TimeStamp { get; set; }
        public string ApplicationKey { get; set; }
    }
    public class ConnectorActionZirveModel
    {
        public int UserZirveCompanyId { get; set; }

        public string? ZirveFirma { get; set; }
        public string? ZirveYil { get; set; }
    }
    public class ConnectorActionZirveUpdateCompanyList
    {

    }
    public class ConnectorActionZirveTransferDocuments : ConnectorActionZirveModel
    {

    }
    public class ConnectorActionZirveUpdateCompanyData : ConnectorActionZirveModel
    {

    }
    public class ConnectorActionZirveSyncDocuments : ConnectorActionZirveModel
    {
        /// <summary>
        /// Month is text here, unlike the integer Month in the other sync payloads.
        /// </summary>
        public string? Month { get; set; }
    }
    public class ConnectorActionZirveCreateAccounts : ConnectorActionZirveModel
    {
    }
    public class ConnectorActionZirveCreateCurrentInAccountingPlan : ConnectorActionZirveModel
    {
        public string? ZirveAccountCode { get; set; }
        public string? CurrentTcVkn { get; set; }
        public string? CurrentNameAlias { get; set; }
    }
}
