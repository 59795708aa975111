/*
 * Defines the enums shared by the model classes, with each member's display text held in a
 * Description attribute that can be read through System.ComponentModel. Several enums set explicit
 * numbers with gaps, so any code that casts between these enums and int must use those numbers
 * rather than member positions.
 */
using System.ComponentModel;

namespace NorraRen.SMM.Connector.Model
{
    /// <summary>
    /// Description attributes give the Turkish display text; members have implicit values 0 to 13,
    /// so new ones must be appended at the end.
    /// </summary>
    public enum DocumentStatusType
    {
        [Description("Düzenleniyor")]
        WaitingToTransfer,

        [Description("Başarısız")]
        Failed,

        [Description("Başarıyla Aktarıldı")]
        Completed,

        [Description("İptal Edildi")]
        Cancelled,

        [Description("Aktarıma Hazır")]
        ReadyToTransfer,

        [Description("Aktarılıyor")]
        Transfering,

        [Description("Onaylandı")]
        Accepted,

        [Description("Aktarıma Alındı")]
        Extracted,

        [Description("Aktarım Başarılı")]
        TransferSucceed,

        [Description("Aktarım Başarısız")]
        TransfereFailed,

        [Description("Aktarıldı")]
        IsTransfered,

        [Description("Aktarılamadı")]
        IsTransferingFailed,

        [Description("Silindi")]
        Deleted,

        [Description("Aktarılmadı")]
        NotTransferred,
    }

    /// <summary>
    /// Values run from 0 to 3 in order of severity, so comparisons such as level &gt;= Warning work
    /// on the underlying numbers.
    /// </summary>
    public enum ConnectorLogLevel
    {
        [Description("Debug")]
        Debug,

        [Description("Info")]
        Info,

        [Description("Warning")]
        Warning,

        [Description("Error")]
        Error,
    }

    /// <summary>
    /// Value 2 is skipped: casting 2 to this enum gives an unnamed value that Enum.IsDefined
    /// rejects.
    /// </summary>
    public enum DocumentModuleType
    {
        [Description("Satış")]
        Sales = 0,

        [Description("Alış")]
        Purchase = 1,

        [Description("Banka Hareketi")]
        BankTransaction = 3,
    }
    /// <summary>
    /// An unset value is 0, which names no member. Inventory sits apart at 99.
    /// </summary>
    public enum DocumentLineTransactionType
    {
        [Description("Müşteri")]
        Customer = 1,

        [Description("Satıcı")]
        Vendor = 2,

        [Description("Vergi")]
        Tax = 3,

        [Description("Alıcı Hesap")]
        RecipientAccount = 4,

        [Description("Gönderen Hesap")]
        SenderAccount = 5,

        [Description("Stok Kartı")]
        Inventory = 99,
    }
    /// <summary>
    /// The first four members take the implicit values 0 to 3, then BankTransaction jumps to 5,
    /// leaving 4 unnamed. DocumentModuleType.BankTransaction is 3, so the same name maps to
    /// different numbers in the two enums.
    /// </summary>
    public enum DocumentTransactionType
    {
        [Description("Satış Faturası")]
        SalesInvoice,

        [Description("Satış İade Faturası")]
        SalesReturnInvoice,

        [Description("Alış Faturası")]
        PurhcaseInvoice,

        [Description("Alış İade Faturası")]
        PurhcaseReturnInvoice,

        [Description("Banka Hareketi")]
        BankTransaction = 5,
    }
    /// <summary>
    /// The implicit values are 0 to 3; Luca is 0 and is therefore what an unset
    /// ClientApplicationType property holds.
    /// </summary>
    public enum ClientApplicationType
    {
        [Description("Luca")]
        Luca,

        [Description("Zirve")]
        Zirve,

        [Description("MikroKom Gms.Net")]
        MikroKomGmsNet,

        [Description("Orka")]
        Orka,
    }

}
