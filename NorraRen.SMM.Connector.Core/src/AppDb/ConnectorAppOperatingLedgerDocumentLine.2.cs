/*
 * Entity Framework entity for one line of an operating-ledger document, holding its record type
 * codes, tax rates and amounts. Its Id is the key, and it links to its parent document through a
 * foreign key property and a virtual navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb
{
    public class ConnectorAppOperatingLedgerDocumentLine
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The attribute names the navigation property below, so this int and that reference map to
        /// the same relationship column.
        /// </summary>
        [ForeignKey("ConnectorAppOperatingLedgerDocument")]
        public int ConnectorAppOperatingLedgerDocumentId { get; set; }
        public virtual ConnectorAppOperatingLedgerDocument ConnectorAppOperatingLedgerDocument { get; set; }

        public string DbsRecordTypeDbsCode { get; set; }
        public string DbsRecordSubTypeDbsCode { get; set; }
        public string TaxKdvCode { get; set; }
        public int TaxKdvPercent { get; set; }

        public string AppWithholdingTaxCodeDescription { get; set; }
        /// <summary>
        /// Nullable, so a line can have no withholding rate at all, which is distinct from a rate
        /// of zero.
        /// </summary>
        public int? WithholdingTaxPercent { get; set; }

        public string AppStoppageTaxCodeDescription { get; set; }
        public int? StoppageTaxPercent { get; set; }

        public decimal BaseAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal KdvAmount { get; set; }
        public decimal StoppageAmount { get; set; }
        public decimal Quantity { get; set; }

    }
}
