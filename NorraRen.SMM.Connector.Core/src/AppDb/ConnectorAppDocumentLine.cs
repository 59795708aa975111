/*
 * Entity for one line of a ConnectorAppDocument, linked by ConnectorAppDocumentId. It carries the
 * line's transaction type, description, account and inventory ids, KDV and withholding tax codes
 * and percents, the decimal values B and A, and a quantity.
 */
using NorraRen.SMM.Connector.Model;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppDocumentLine
{
    [Key]
    public Int32 Id { get; set; }

    [ForeignKey(nameof(ConnectorAppDocument))]
    public Int32 ConnectorAppDocumentId { get; set; }
    public virtual ConnectorAppDocument ConnectorAppDocument { get; set; }

    public DocumentLineTransactionType TransactionType { get; set; }
    public Int32 NorraRenId { get; set; }
    public String? Description { get; set; }
    public String? AccountingPlanId { get; set; }
    public String? InventoryId { get; set; }
    public String? TaxKdvCode { get; set; }
    public Int32 TaxPercent { get; set; }
    public Boolean TaxKdvIsWitholding { get; set; }
    public String? WithholdingTaxCode { get; set; }
    /// <summary>
    /// Unlike TaxPercent, this percent is nullable, so a line can carry a withholding code with no
    /// rate.
    /// </summary>
    public Int32? WithholdingTaxPercent { get; set; }
    public String? HesapKodu { get; set; }
    public Decimal B { get; set; }
    public Decimal A { get; set; }
    public Decimal Quantity { get; set; }
}
