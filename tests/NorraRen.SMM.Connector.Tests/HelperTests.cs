/*
 * These tests feed DocumentHelper.GroupLines hand-made document lines and check how lines that
 * share an account are merged, netted and dropped, with and without clearing tax fields. They also
 * pin the behaviour of the string and date extension helpers.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Helpers;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Tests;

// Job 16: document and text helpers used by the accounting managers.
public class HelperTests
{
    /// <summary>
    /// Every line has Quantity 1, so a merged line's Quantity counts how many lines went into it.
    /// </summary>
    private static ConnectorAppDocumentLine Line(string plan, decimal a, decimal b, DocumentLineTransactionType type = DocumentLineTransactionType.Customer, string kdv = "", int percent = 0)
        => new() { AccountingPlanId = plan, A = a, B = b, Quantity = 1, TransactionType = type, TaxKdvCode = kdv, TaxPercent = percent };

    [Fact]
    public void GroupLines_MergesByKey_NetsToOneSide_DropsZeroLines()
    {
        var lines = new List<ConnectorAppDocumentLine>
        {
            Line("120", 100, 0), Line("120", 0, 30),
            Line("600", 0, 50), Line("600", 0, 20),
            Line("320", 10, 10),
            Line("191", -40, 0),
            Line("102", -50, 0), Line("102", 0, 30),
            Line("153", 20, 0), Line("153", 0, -10),
        };

        // Of six accounts, five remain: 320 has 10 on each side, nets to zero and is dropped.
        var result = DocumentHelper.GroupLines(lines, false);

        Assert.Equal(5, result.Count);
        var l120 = result.Single(o => o.AccountingPlanId == "120");
        // 120 nets 100 against 30, leaving 70 on A from two lines.
        Assert.Equal((70m, 0m, 2m), (l120.A, l120.B, l120.Quantity));
        var l600 = result.Single(o => o.AccountingPlanId == "600");
        Assert.Equal((0m, 70m), (l600.A, l600.B));
        var l191 = result.Single(o => o.AccountingPlanId == "191");
        // A lone A of -40 turns into 40 on B.
        Assert.Equal((0m, 40m), (l191.A, l191.B));
        // A negative side is added to what the other side already holds.
        var l102 = result.Single(o => o.AccountingPlanId == "102");
        Assert.Equal((0m, 80m), (l102.A, l102.B));
        // In the same way, -10 on B becomes 10 more on A, so 20 turns into 30.
        var l153 = result.Single(o => o.AccountingPlanId == "153");
        Assert.Equal((30m, 0m), (l153.A, l153.B));
    }

    [Fact]
    public void GroupLines_WithFlag_ClearsTaxFieldsOfTaxLinesOnly_BeforeGrouping()
    {
        var lines = new List<ConnectorAppDocumentLine>
        {
            Line("391", 0, 18, DocumentLineTransactionType.Tax, "KDV18", 18),
            Line("391", 0, 8, DocumentLineTransactionType.Tax, "KDV8", 8),
            Line("600", 0, 100, DocumentLineTransactionType.Customer, "KDV18", 18),
        };

        // With the flag set, both 391 tax lines lose their KDV code and percent and merge into one
        // line with 18 + 8 = 26 on B, while the customer line keeps KDV18.
        var grouped = DocumentHelper.GroupLines(lines, true);
        var tax = grouped.Single(o => o.TransactionType == DocumentLineTransactionType.Tax);
        Assert.Equal((26m, "", 0), (tax.B, tax.TaxKdvCode, tax.TaxPercent));
        Assert.Equal("KDV18", grouped.Single(o => o.AccountingPlanId == "600").TaxKdvCode);

        var notCleared = DocumentHelper.GroupLines(new List<ConnectorAppDocumentLine>
        {
            Line("391", 0, 18, DocumentLineTransactionType.Tax, "KDV18", 18),
            Line("391", 0, 8, DocumentLineTransactionType.Tax, "KDV8", 8),
        }, false);
        // Without clearing, the differing KDV codes keep the two tax lines apart.
        Assert.Equal(2, notCleared.Count);
    }

    [Fact]
    public void StringAndDateHelpers()
    {
        // FixLength cuts longer text and leaves shorter text unpadded; ToUpperTr maps i to dotted
        // İ; ToLetterString keeps letters, Turkish ones included, and drops digits, spaces and
        // signs; MonthStart drops the day and the time.
        Assert.Equal("abc", "abcdef".FixLength(3));
        Assert.Equal("ab", "ab".FixLength(3));
        Assert.Equal("İSTANBUL", "istanbul".ToUpperTr());
        Assert.Equal("abÇ", "a1-b 2Ç!".ToLetterString());
        Assert.Equal(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29, 13, 45, 0).MonthStart());
    }
}
