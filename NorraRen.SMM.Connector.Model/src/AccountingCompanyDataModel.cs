/*
 * Holds the reference data read for one accounting company, keyed by AccountingCompanyId: its
 * accounting plan, its inventory items and the document type lists for the different client
 * applications. The constructor sets every list to an empty list, so a new instance can be
 * appended to at once, although the setters still accept null. The item classes are flat records
 * whose string properties default to empty strings rather than null.
 */
namespace NorraRen.SMM.Connector.Model
{
    public class AccountingCompanyDataModel
    {
        public AccountingCompanyDataModel()
        {
            // Because all five lists start empty, a freshly built instance reports no entries
            // instead of null, unless a caller later assigns null.
            AccountingPlans = new List<AccountingCompanyAccountingPlanModel>();
            GmsNetDocumentTypes = new List<AccountingCompanyGmsNetDocumentTypeModel>();
            OrkaDocumentTypes = new List<AccountingCompanyOrkaDocumentTypeModel>();
            OrkaKdvDocumentTypes = new List<AccountingCompanyOrkaKdvDocumentTypeModel>();
            Inventory = new List<AccountingCompanyInventoryModel>();
        }

        public int AccountingCompanyId { get; set; }

        public List<AccountingCompanyAccountingPlanModel> AccountingPlans { get; set; }

        public List<AccountingCompanyInventoryModel> Inventory { get; set; }


        public List<AccountingCompanyGmsNetDocumentTypeModel> GmsNetDocumentTypes { get; set; }

        //OrkaData
        public List<AccountingCompanyOrkaDocumentTypeModel> OrkaDocumentTypes { get; set; }

        public List<AccountingCompanyOrkaKdvDocumentTypeModel> OrkaKdvDocumentTypes { get; set; }
    }


    // Temel clasların yapısı
    public class AccountingCompanyInventoryModel
    {
        public string RefId { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public class AccountingCompanyAccountingPlanModel
    {
        /// <summary>
        /// IsSelectable has no initialiser, so it is false until set.
        /// </summary>
        public bool IsSelectable { get; set; }
        public string RefId { get; set; } = "";
        public string AccountCode { get; set; } = "";
        public string AccountName { get; set; } = "";
        public string RefAccountType { get; set; } = "";
        public string RefMainAccountId { get; set; } = "";
        public string PaymentMethod { get; set; } = "";
        public string TcVkn { get; set; } = "";
    }
    public class AccountingCompanyGmsNetDocumentTypeModel
    {
        public string Id { get; set; } = "";
        public string Code { get; set; } = "";
        public string Label { get; set; } = "";
    }
    public class AccountingCompanyOrkaDocumentTypeModel
    {
        public int Id { get; set; }
        public string Description { get; set; } = "";
    }
    public class AccountingCompanyOrkaKdvDocumentTypeModel
    {
        public int Id { get; set; }
        /// <summary>
        /// Both codes are plain ints, so an unset value reads as 0 rather than as absent.
        /// </summary>
        public int BelgeKodu { get; set; }
        public int KdvBelgeKodu { get; set; }
        public string Description { get; set; } = "";
    }
}
