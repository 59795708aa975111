/*
 * Entity row for one line of a document: its transaction type, account and inventory references,
 * VAT and withholding settings, the two amounts A and B, and a quantity. DocumentHelper.GroupLines
 * merges lines that share these settings and sums A, B and Quantity.
 */
using NorraRen.SMM.Connector.Model;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppDocumentLine
{
    [Key]
    public int Id { get; set; }

    [ForeignKey("ConnectorAppDocument")]
    public int ConnectorAppDocumentId { get; set; }
    public virtual ConnectorAppDocument? ConnectorAppDocument { get; set; } = null!;


    public DocumentLineTransactionType TransactionType { get; set; }

    public int NorraRenId { get; set; }

    public string? Description { get; set; }

    public string? AccountingPlanId { get; set; }

    public string? InventoryId { get; set; }

    /// <summary>
    /// GroupLines sets this to an empty string on VAT lines when it is asked to strip withholding.
    /// </summary>
    public string TaxKdvCode { get; set; } = null!;
    public int TaxPercent { get; set; }
    public bool TaxKdvIsWitholding { get; set; }

    public string? WithholdingTaxCode { get; set; } = null!;
    public int? WithholdingTaxPercent { get; set; }
    public string? HesapKodu { get; set; } = null!;
    public decimal B { get; set; }

    public decimal A { get; set; }

    public decimal Quantity { get; set; }
}
