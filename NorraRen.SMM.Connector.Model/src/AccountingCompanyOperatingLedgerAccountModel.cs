/*
 * Data holder for a ledger account code and name, both defaulting to empty strings.
 */
namespace NorraRen.SMM.Connector.Model;

public class AccountingCompanyOperatingLedgerAccountModel
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
}
