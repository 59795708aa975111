/*
 * Reports a new status for one document by Id, with a numeric and a string receipt reference as
 * alternatives and an optional error message.
 */
namespace NorraRen.SMM.Connector.Model
{
    public class AccountingUpdateDocumentStatusModel
    {
        public int Id { get; set; }
        public DocumentStatusType DocumentStatus { get; set; }


        //ZIRVE
        public int RefReceiptId { get; set; }

        //GMSNET
        public string? RefReceiptNumber { get; set; }

        public string? ErrorMessage { get; set; }
    }
}
