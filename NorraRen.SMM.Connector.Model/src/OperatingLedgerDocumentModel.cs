/*
 * Describes a document and its lines for operating ledger transfer. The header holds base, total,
 * KDV, stoppage and invoice amounts, and each line holds the same amounts plus quantity and tax
 * info. Lines has no initialiser and stays null until assigned. Nothing here keeps the header
 * totals in step with the sums of the lines, so whoever builds the document sets both.
 */
namespace NorraRen.SMM.Connector.Model
{
    public class OperatingLedgerDocumentModel
    {
        public int Id { get; set; }
        public DocumentStatusType DocumentStatus { get; set; }
        public DocumentTransactionType TransactionType { get; set; }
        public DocumentModuleType ModuleType { get; set; }

        public string? DbsDocumentTypeDbsCode { get; set; }

        public string? DbsSalesPurchaseTypeDbsCode { get; set; }

        /// <summary>
        /// TcVkn is declared non-nullable but has no initialiser, so it is null on a new instance.
        /// </summary>
        public string TcVkn { get; set; }
        public string? CurrencyCode { get; set; }
        public decimal ExchangeRate { get; set; }
        public DateTime DocumentDate { get; set; }
        public string? UserInvoiceNumber { get; set; }
        public DateTime ReceiptDate { get; set; }
        public string? Description { get; set; }

        public decimal BaseAmount { get; set; }

        public decimal TotalAmount { get; set; }

        public decimal KdvAmount { get; set; }

        public decimal StoppageAmount { get; set; }

        public decimal InvoiceAmount { get; set; }

        public List<OperatingLedgerDocumentLineModel> Lines { get; set; }
    }

    public class OperatingLedgerDocumentLineModel
    {
        public string DbsRecordTypeDbsCode { get; set; }
        public string DbsRecordSubTypeDbsCode { get; set; }

        //Tax Info
        public string? TaxKdvCode { get; set; }

        public int TaxKdvPercent { get; set; }

        public string? AppWithholdingTaxCodeDescription { get; set; }

        /// <summary>
        /// The withholding and stoppage percents are nullable, while TaxKdvPercent is a plain int
        /// that reads 0 when unset.
        /// </summary>
        public int? WithholdingTaxPercent { get; set; }

        public string? AppStoppageTaxCodeDescription { get; set; }

        public int? StoppageTaxPercent { get; set; }

        public decimal BaseAmount { get; set; }

        public decimal TotalAmount { get; set; }

        public decimal KdvAmount { get; set; }

        public decimal StoppageAmount { get; set; }
        public decimal Quantity { get; set; }
    }

}
