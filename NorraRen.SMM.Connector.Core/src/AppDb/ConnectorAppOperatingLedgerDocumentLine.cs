/*
 * Entity for one line of a ConnectorAppOperatingLedgerDocument, keyed by
 * ConnectorAppOperatingLedgerDocumentId. It holds record type and subtype codes, a KDV code and
 * percent, withholding and stoppage tax descriptions with optional percents, and base, total, KDV
 * and stoppage amounts plus a quantity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppOperatingLedgerDocumentLine
{
    [Key]
    public Int32 Id { get; set; }

    [ForeignKey(nameof(ConnectorAppOperatingLedgerDocument))]
    public Int32 ConnectorAppOperatingLedgerDocumentId { get; set; }
    public virtual ConnectorAppOperatingLedgerDocument ConnectorAppOperatingLedgerDocument { get; set; }


    public String? DbsRecordTypeDbsCode { get; set; }
    public String? DbsRecordSubTypeDbsCode { get; set; }
    public String? TaxKdvCode { get; set; }
    public Int32 TaxKdvPercent { get; set; }

    public String? AppWithholdingTaxCodeDescription { get; set; }
    public Int32? WithholdingTaxPercent { get; set; }

    public String? AppStoppageTaxCodeDescription { get; set; }
    /// <summary>
    /// Because the percents are nullable, a line can name a tax without giving a rate.
    /// </summary>
    public Int32? StoppageTaxPercent { get; set; }

    public Decimal BaseAmount { get; set; }
    public Decimal TotalAmount { get; set; }
    public Decimal KdvAmount { get; set; }
    public Decimal StoppageAmount { get; set; }
    public Decimal Quantity { get; set; }
}
