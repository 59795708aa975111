/*
 * Carries sample postings for one user accounting company, each item pairing an account code and
 * document number with two decimal amounts; Items stays null until assigned.
 */
using System.Collections.Generic;

namespace NorraRen.SMM.Connector.Model
{
    public class AccountingCompanySmartMatchingSampleModel
    {
        public int UserAccountingCompanyId { get; set; }
        public List<AccountingCompanySmartMatchingSampleItemModel> Items { get; set; }
    }
    public class AccountingCompanySmartMatchingSampleItemModel
    {
        public string AccountCode { get; set; }
        public string DocumentNumber { get; set; }
        public decimal B { get; set; }
        public decimal A { get; set; }
    }
}
