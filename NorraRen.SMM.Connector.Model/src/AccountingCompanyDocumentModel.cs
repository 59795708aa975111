/*
 * Describes a document and its lines as exchanged for an accounting company, using the status,
 * transaction and module enums from ConnectorBaseModels together with dates, currency and merge
 * fields. Unlike AccountingCompanyDataModel, Lines has no initialiser, so it is null until
 * assigned and readers must check it.
 */
namespace NorraRen.SMM.Connector.Model
{
    public class AccountingCompanyDocumentModel
    {
        public int Id { get; set; }
        public DocumentStatusType DocumentStatus { get; set; }
        public DocumentTransactionType TransactionType { get; set; }
        public DocumentModuleType ModuleType { get; set; }
        public string? TcVkn { get; set; }
        public string? CurrencyCode { get; set; }
        /// <summary>
        /// ExchangeRate is a non-nullable decimal and reads 0 when not set.
        /// </summary>
        public decimal ExchangeRate { get; set; }
        public DateTime DocumentDate { get; set; }
        public string? UserInvoiceNumber { get; set; }

        /// <summary>
        /// ReceiptDate is not nullable while MergeReceiptDate is, so an unset ReceiptDate reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ReceiptDate { get; set; }
        public string? Description { get; set; }
        public string? RefDocumentNumber { get; set; }
        public string? MergeKey { get; set; }
        public DateTime? MergeReceiptDate { get; set; }
        public string? MergeDescription { get; set; }

        //StandardData
        public string? GmsNetDocumentTypeId { get; set; }
        public string? ZirveReceiptType { get; set; }

        public List<AccountingCompanyDocumentLineModel> Lines { get; set; }
    }

    public class AccountingCompanyDocumentLineModel
    {
        public int Id { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// DocumentLineTransactionType starts at 1, so an unset value here is 0 and matches no
        /// named member.
        /// </summary>
        public DocumentLineTransactionType TransactionType { get; set; }


        //Tax Info
        public string? TaxKdvCode { get; set; }
        public int TaxPercent { get; set; }
        public bool TaxKdvIsWitholding { get; set; }
        public string? WithholdingTaxCode { get; set; }
        /// <summary>
        /// Only the withholding rate is nullable; TaxPercent is a plain int and cannot express
        /// absence.
        /// </summary>
        public int? WithholdingTaxPercent { get; set; }


        public string? AccountCode { get; set; }
        public decimal B { get; set; }
        public decimal A { get; set; }
        public decimal Quantity { get; set; }

        //Standard
        public string? RefAccountingPlanId { get; set; }
        public string? RefInventoryId { get; set; }
    }

}
