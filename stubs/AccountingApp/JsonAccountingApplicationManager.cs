// Stand-in accounting program (in place of Zirve, MikroKom Gms.Net, Orka or Luca): its companies, accounting
// plans, inventory, and the vouchers and records written to it sit in one JSON file.
using System.Text.Json;
using NorraRen.SMM.Connector.Core;
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Core.Model;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Stubs.AccountingApp;

public class AccountingCompany : AccountingCompanyModel
{
    public List<AccountingCompanyAccountingPlanModel> AccountingPlans { get; set; } = [];
    public List<AccountingCompanyInventoryModel> Inventory { get; set; } = [];
}

public class VoucherLine
{
    public string? AccountCode { get; set; }
    public string? Description { get; set; }
    public decimal A { get; set; }
    public decimal B { get; set; }
}

public class Voucher
{
    public string? RefDatabaseFolder { get; set; }
    public int RefNo { get; set; }
    public string? FisNo { get; set; }
    public DateTime Date { get; set; }
    public string? Description { get; set; }
    public List<int> DocumentIds { get; set; } = [];
    public List<VoucherLine> Lines { get; set; } = [];
}

public class LedgerRecord
{
    public string? RefDatabaseFolder { get; set; }
    public int RefNo { get; set; }
    public string? FisNo { get; set; }
    public int DocumentId { get; set; }
    public DateTime Date { get; set; }
    public string? DocumentType { get; set; }
    public decimal BaseAmount { get; set; }
    public decimal KdvAmount { get; set; }
    public decimal TotalAmount { get; set; }
}

public class AccountingData
{
    public List<AccountingCompany> Companies { get; set; } = [];
    public List<Voucher> Vouchers { get; set; } = [];
    public List<LedgerRecord> LedgerRecords { get; set; } = [];
}

public class JsonAccountingApplicationManager : IAccountingApplicationManager
{
    private static readonly object FileLock = new();
    private static readonly JsonSerializerOptions Options = new(JsonSerializerOptions.Web) { WriteIndented = true };

    public static string DataPath => Path.Combine(ApplicationDirectories.GetConfigFolder(), "accounting.json");

    private static T Use<T>(Func<AccountingData, T> work)
    {
        lock (FileLock)
        {
            var data = JsonSerializer.Deserialize<AccountingData>(File.ReadAllText(DataPath), Options)!;
            var result = work(data);
            File.WriteAllText(DataPath, JsonSerializer.Serialize(data, Options));
            return result;
        }
    }

    private static AccountingCompany Company(AccountingData data, string? refDatabaseFolder) =>
        data.Companies.FirstOrDefault(o => o.RefDatabaseFolder == refDatabaseFolder)
        ?? throw new Exception($"Firma bulunamadı: {refDatabaseFolder}");

    private static AccountingCompanyDataModel CompanyData(AccountingCompany company, int accountingCompanyId) => new()
    {
        AccountingCompanyId = accountingCompanyId,
        AccountingPlans = company.AccountingPlans,
        Inventory = company.Inventory,
    };

    /// <summary>
    /// Writes one voucher from the lines, after every line's account is found in the plan.
    /// </summary>
    private static Voucher WriteVoucher(AccountingData data, string? refDatabaseFolder, DateTime date, string? description, List<ConnectorAppDocument> documents)
    {
        var company = Company(data, refDatabaseFolder);
        var lines = DocumentHelper.GroupLines(documents.SelectMany(o => o.ConnectorAppDocumentLines).ToList(), false);
        foreach (var line in lines)
        {
            if (!company.AccountingPlans.Any(o => o.RefId == line.AccountingPlanId))
                throw new Exception($"Hesap planında bulunamadı: {line.AccountingPlanId}");
        }
        var refNo = data.Vouchers.Count(o => o.RefDatabaseFolder == refDatabaseFolder) + 1;
        var voucher = new Voucher
        {
            RefDatabaseFolder = refDatabaseFolder,
            RefNo = refNo,
            FisNo = $"{date.Year}{refNo:D6}",
            Date = date,
            Description = description,
            DocumentIds = documents.Select(o => o.NorraRenId).ToList(),
            Lines = lines.Select(o => new VoucherLine { AccountCode = o.AccountingPlanId, Description = description, A = o.A, B = o.B }).ToList(),
        };
        data.Vouchers.Add(voucher);
        foreach (var document in documents)
        {
            document.RefNo = voucher.RefNo;
            document.FisNo = voucher.FisNo;
            document.DocumentStatus = DocumentStatusType.TransferSucceed;
        }
        return voucher;
    }

    public List<AccountingCompanyModel> GetAccountingCompanyList() => Use(data => data.Companies.Select(o => new AccountingCompanyModel
    {
        CompanyName = o.CompanyName,
        RefDatabaseFolder = o.RefDatabaseFolder,
        RefTableCode = o.RefTableCode,
        RefCompanyId = o.RefCompanyId,
        RefAccountingPeriodId = o.RefAccountingPeriodId,
        AccountingYear = o.AccountingYear,
        IsOperatingLedger = o.IsOperatingLedger,
    }).ToList());

    public AccountingCompanyDataModel GetAccountingCompanyData(ConnectorActionAccountingModel args) =>
        Use(data => CompanyData(Company(data, args.RefDatabaseFolder), args.UserAccountingCompanyId));

    /// <summary>
    /// A portal document held in a voucher is reported transferred with the voucher's number; one the
    /// portal has as transferred but no voucher holds any more is reported deleted.
    /// </summary>
    public List<AccountingUpdateDocumentStatusModel> GetAccountingDocumentsStatusChanges(ConnectorActionAccountingSyncDocuments args, List<AccountingCompanyDocumentModel> documents) =>
        Use(data => StatusChanges(data.Vouchers.Where(o => o.RefDatabaseFolder == args.RefDatabaseFolder).SelectMany(o => o.DocumentIds.Select(id => (id, o.RefNo, o.FisNo))),
            documents.Select(o => (o.Id, o.DocumentStatus)), DocumentStatusType.TransferSucceed));

    public List<AccountingUpdateDocumentStatusModel> GetOperatingLedgerDocumentsStatusChanges(ConnectorActionOperatingLedgerSyncDocuments args, List<OperatingLedgerDocumentModel> documents) =>
        Use(data => StatusChanges(data.LedgerRecords.Where(o => o.RefDatabaseFolder == args.RefDatabaseFolder).Select(o => (o.DocumentId, o.RefNo, o.FisNo)),
            documents.Select(o => (o.Id, o.DocumentStatus)), DocumentStatusType.IsTransfered));

    private static List<AccountingUpdateDocumentStatusModel> StatusChanges(IEnumerable<(int Id, int RefNo, string? FisNo)> written, IEnumerable<(int Id, DocumentStatusType Status)> documents, DocumentStatusType transferred)
    {
        var held = written.GroupBy(o => o.Id).ToDictionary(o => o.Key, o => o.First());
        var changes = new List<AccountingUpdateDocumentStatusModel>();
        foreach (var (id, status) in documents)
        {
            if (held.TryGetValue(id, out var record) && status != transferred)
                changes.Add(new AccountingUpdateDocumentStatusModel { Id = id, DocumentStatus = transferred, RefReceiptId = record.RefNo, RefReceiptNumber = record.FisNo });
            else if (!held.ContainsKey(id) && status == transferred)
                changes.Add(new AccountingUpdateDocumentStatusModel { Id = id, DocumentStatus = DocumentStatusType.Deleted });
        }
        return changes;
    }

    public AccountingCompanyDataModel CreateAccountingLedgerAccount(ConnectorActionAccountingCreateCurrentInAccountingPlan args) => Use(data =>
    {
        var company = Company(data, args.RefDatabaseFolder);
        if (!company.AccountingPlans.Any(o => o.AccountCode == args.AccountCode))
        {
            company.AccountingPlans.Add(new AccountingCompanyAccountingPlanModel
            {
                IsSelectable = true,
                RefId = args.AccountCode!,
                AccountCode = args.AccountCode!,
                AccountName = args.CurrentNameAlias ?? "",
                TcVkn = args.CurrentTcVkn ?? "",
            });
        }
        return CompanyData(company, args.UserAccountingCompanyId);
    });

    /// <summary>
    /// Each value gets the next free code of its template (an account of the same TcVkn under the
    /// template is used again), written in Result.
    /// </summary>
    public void CreateAccount(ConnectorActionAccountingModel args, CompanyCreateAccountModel model) => Use(data =>
    {
        var company = Company(data, args.RefDatabaseFolder);
        foreach (var item in model.Values)
        {
            var existing = company.AccountingPlans.FirstOrDefault(o => o.TcVkn == model.TcVkn && o.AccountCode.StartsWith(item.Template!) && o.AccountCode.Length == item.Template!.Length + item.ValueLength);
            if (existing != null)
            {
                item.Result = existing.AccountCode;
                continue;
            }
            var code = Enumerable.Range(1, int.MaxValue)
                .Select(o => item.Template + o.ToString().PadLeft(item.ValueLength, '0'))
                .First(o => !company.AccountingPlans.Any(p => p.AccountCode == o));
            company.AccountingPlans.Add(new AccountingCompanyAccountingPlanModel { IsSelectable = true, RefId = code, AccountCode = code, AccountName = model.Title ?? "", TcVkn = model.TcVkn ?? "" });
            item.Result = code;
        }
        return 0;
    });

    public void TransferAccountingDocument(ConnectorAppDocument document) =>
        Use(data => WriteVoucher(data, document.NorraRenRefDatabaseFolder, document.ReceiptDate, document.Description, [document]));

    public void TransferAccountingDocumentGroup(DocumentGroupModel documentGroup) =>
        Use(data => WriteVoucher(data, documentGroup.NorraRenRefDatabaseFolder, documentGroup.MergeReceiptDate ?? documentGroup.Documents![0].ReceiptDate, documentGroup.MergeDescription, documentGroup.Documents!));

    public void TransferOperatingLedgerDocument(ConnectorAppOperatingLedgerDocument document) => Use(data =>
    {
        Company(data, document.NorraRenRefDatabaseFolder);
        var refNo = data.LedgerRecords.Count(o => o.RefDatabaseFolder == document.NorraRenRefDatabaseFolder) + 1;
        var record = new LedgerRecord
        {
            RefDatabaseFolder = document.NorraRenRefDatabaseFolder,
            RefNo = refNo,
            FisNo = $"IS{document.ReceiptDate.Year}{refNo:D6}",
            DocumentId = document.NorraRenId,
            Date = document.ReceiptDate,
            DocumentType = document.DbsDocumentTypeDbsCode,
            BaseAmount = document.ConnectorAppOperatingLedgerDocumentLines.Sum(o => o.BaseAmount),
            KdvAmount = document.ConnectorAppOperatingLedgerDocumentLines.Sum(o => o.KdvAmount),
            TotalAmount = document.ConnectorAppOperatingLedgerDocumentLines.Sum(o => o.TotalAmount),
        };
        data.LedgerRecords.Add(record);
        document.RefNo = record.RefNo;
        document.FisNo = record.FisNo;
        return record;
    });

    public AccountingCompanySmartMatchingSampleModel GetSmartMatchingSample(ConnectorActionSmartMatchingSampleCollect args) => Use(data => new AccountingCompanySmartMatchingSampleModel
    {
        UserAccountingCompanyId = args.UserAccountingCompanyId,
        Items = data.Vouchers
            .Where(o => o.RefDatabaseFolder == args.RefDatabaseFolder && o.Date >= args.StartDate && o.Date <= args.EndDate)
            .SelectMany(o => o.Lines.Select(l => new AccountingCompanySmartMatchingSampleItemModel { AccountCode = l.AccountCode!, DocumentNumber = o.FisNo!, A = l.A, B = l.B }))
            .ToList(),
    });
}
