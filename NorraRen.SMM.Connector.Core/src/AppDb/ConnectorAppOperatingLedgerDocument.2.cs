/*
 * Entity row for an operating ledger document header tied to one worker. It carries the same
 * source keys, tax number, status, type, currency and date fields as the plain document header. It
 * adds two document type codes and five stored totals, and it loads its own line collection
 * lazily.
 */
using NorraRen.SMM.Connector.Model;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppOperatingLedgerDocument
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

    public string DbsDocumentTypeDbsCode { get; set; }

    public string DbsSalesPurchaseTypeDbsCode { get; set; }

    public int? RefNo { get; set; }

    public string? FisNo { get; set; }

    public DocumentStatusType DocumentStatus { get; set; }
    public DocumentTransactionType TransactionType { get; set; }

    public DocumentModuleType ModuleType { get; set; }

    public required string CurrencyCode { get; set; }

    public decimal ExchangeRate { get; set; }

    public DateTime DocumentDate { get; set; }

    public string? UserInvoiceNumber { get; set; }

    public DateTime ReceiptDate { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// These totals are stored as they are given; this class derives none of them from another
    /// total or from the lines.
    /// </summary>
    public decimal BaseAmount { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal KdvAmount { get; set; }
    public decimal StoppageAmount { get; set; }
    public decimal InvoiceAmount { get; set; }
    /// <summary>
    /// Filled on first access by the lazy-loading proxies that the context turns on.
    /// </summary>
    public virtual ICollection<ConnectorAppOperatingLedgerDocumentLine>? ConnectorAppOperatingLedgerDocumentLines { get; set; }
}
