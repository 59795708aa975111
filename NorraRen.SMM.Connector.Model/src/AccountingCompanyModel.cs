/*
 * Identifies one company in a client application's data by folder, table code, company and period
 * references plus accounting year; IsOperatingLedger defaults to false.
 */
namespace NorraRen.SMM.Connector.Model
{
    public class AccountingCompanyModel
    {
        public string? CompanyName { get; set; }

        public string? RefDatabaseFolder { get; set; }
        public string? RefTableCode { get; set; }
        public string? RefCompanyId { get; set; }

        public string? RefAccountingPeriodId { get; set; }
        public int AccountingYear { get; set; }
        public bool IsOperatingLedger { get; set; }
    }
}
