/*
 * Entity row for a document header collected for one worker. It holds the source company, table
 * and year keys, a tax number, status, transaction and module types, currency with exchange rate,
 * document and receipt dates, and optional merge fields. Its lines come through
 * ConnectorAppDocumentLines, which the context's lazy-loading proxies fill on first access.
 */
using NorraRen.SMM.Connector.Model;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppDocument
{
    [Key]
    public int Id { get; set; }

    [ForeignKey("ConnectorWorker")]
    public int ConnectorWorkerId { get; set; }
    public virtual ConnectorWorker? ConnectorWorker { get; set; } = null!;

    public required string TcVkn { get; set; }

    public int NorraRenId { get; set; }

    public int NorraRenRefCompanyId { get; set; }

    public required string NorraRenRefCompanyName { get; set; }

    public required string NorraRenRefDatabaseFolder { get; set; }

    public required string NorraRenRefTableCode { get; set; }

    public int NorraRenRefYear { get; set; }

    public int? RefNo { get; set; }

    public string? FisNo { get; set; }

    public DocumentStatusType DocumentStatus { get; set; }

    public DocumentTransactionType TransactionType { get; set; }

    public DocumentModuleType ModuleType { get; set; }

    public required string CurrencyCode { get; set; }

    public decimal ExchangeRate { get; set; }

    public DateTime DocumentDate { get; set; }

    public string? UserInvoiceNumber { get; set; }

    public string? ZirveReceiptType { get; set; } = null!;
    public string? GmsNetDocumentTypeId { get; set; } = null!;

    public DateTime ReceiptDate { get; set; }

    public string? Description { get; set; }

    public string? RefDocumentNumber { get; set; }

    public string? MergeKey { get; set; } = null!;

    public DateTime? MergeReceiptDate { get; set; } = null!;
    public string? MergeDescription { get; set; } = null!;
    /// <summary>
    /// Each line points back to its header through ConnectorAppDocumentId, which is also one of the
    /// keys DocumentHelper.GroupLines groups on, so lines from different headers are never merged.
    /// </summary>
    public virtual ICollection<ConnectorAppDocumentLine>? ConnectorAppDocumentLines { get; set; }
}
