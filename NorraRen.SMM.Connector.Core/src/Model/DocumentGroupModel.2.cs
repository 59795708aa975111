/*
 * Holds one group of connector documents together with the company, database folder, table code
 * and year they belong to, plus the merge key, receipt date, description and receipt type shared
 * by the whole group; it carries data only and runs no logic.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Core.Model
{
    public class DocumentGroupModel
    {
        public int NorraRenRefCompanyId { get; set; }
        public string NorraRenRefCompanyName { get; set; }
        public string NorraRenRefDatabaseFolder { get; set; }

        public string NorraRenRefTableCode { get; set; }
        public int NorraRenRefCompanyYear { get; set; }
        public string MergeKey { get; set; }
        public DateTime? MergeReceiptDate { get; set; }
        public string MergeDescription { get; set; }
        public string ZirveReceiptType { get; set; }

        public DocumentTransactionType TransactionType { get; set; }
        public DocumentModuleType ModuleType { get; set; }
        public List<ConnectorAppDocument> Documents { get; set; }
    }
}
