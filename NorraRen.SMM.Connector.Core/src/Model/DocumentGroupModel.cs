using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Core.Model
{
    /// <summary>
    /// portal tarafında aynı günde aynı kurallarda olan doküman gruplandırmakta kullanan veri modeli
    /// </summary>
    public class DocumentGroupModel
    {
        /// <summary>
        /// NORRAREN sistemindeki firmaya ait id değeri
        /// </summary>
        public int NorraRenRefCompanyId { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki firmaya ait adı
        /// </summary>
        public string? NorraRenRefCompanyName { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki firmaya ait veritabanı adı
        /// </summary>
        public string? NorraRenRefDatabaseFolder { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki fişin ait olduğu tablonun kodu
        /// </summary>
        public string? NorraRenRefTableCode { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki fişin ait olduğu yılda firmanın yılı
        /// </summary>
        public int NorraRenRefCompanyYear { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doğru gruplandırma için gerekli olan veri
        /// </summary>
        public string? MergeKey { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doğru gruplandırma için gerekli olan tarih
        /// </summary>
        public DateTime? MergeReceiptDate { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doğru gruplandırma için gerekli olan ek açıklama
        /// </summary>
        public string? MergeDescription { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doğru gruplandırma için gerekli olan doküman tipi
        /// </summary>
        public string? ZirveReceiptType { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doküman tipine ait Orka sistemindeki id değeri
        /// </summary>
        public int? OrkaDocumentTypeId { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doküman tipine ait Orka sistemindeki kdv id değeri
        /// </summary>
        public int? OrkaKdvDocumentTypeId { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doküman işlem tipi
        /// </summary>
        public DocumentTransactionType TransactionType { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki doküman modül tipi
        /// </summary>
        public DocumentModuleType ModuleType { get; set; }
        /// <summary>
        /// NORRAREN sistemindeki dokümanları içeren alan
        /// </summary>
        public List<ConnectorAppDocument>? Documents { get; set; }
    }
}
