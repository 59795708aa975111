/*
 * Collapses document lines into one line for each combination of account, tax, withholding,
 * transaction type, document, account code and inventory, summing A, B and Quantity. It then nets
 * A against B so each line keeps at most one nonzero side, and it drops lines that net to zero.
 * When asked, tax lines first lose their tax and withholding fields, so tax lines that differed
 * only in those fields fall into one group.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Model;

namespace NorraRen.SMM.Connector.Core.Helpers;

public static class DocumentHelper
{
    public static List<ConnectorAppDocumentLine> GroupLines(List<ConnectorAppDocumentLine> Lines, bool RemoveWitholdingTaxFromTaxLines)
    {
        var result = new List<ConnectorAppDocumentLine>();
        foreach (var item in Lines)
        {
            // The blanking changes the caller's line objects in place, and it happens before
            // grouping, so the cleared values become part of the group keys.
            if (RemoveWitholdingTaxFromTaxLines)
            {
                if (item.TransactionType == DocumentLineTransactionType.Tax)
                {
                    item.WithholdingTaxCode = "";
                    item.WithholdingTaxPercent = null;
                    item.TaxKdvIsWitholding = false;
                    item.TaxKdvCode = "";
                    item.TaxPercent = 0;
                }
            }
        }

        var groupedLines = Lines.GroupBy(o => new
        {
            o.AccountingPlanId,
            o.TaxPercent,
            o.TaxKdvCode,
            o.WithholdingTaxCode,
            o.WithholdingTaxPercent,
            o.TaxKdvIsWitholding,
            o.TransactionType,
            o.ConnectorAppDocumentId,
            o.HesapKodu,
            o.InventoryId
        });

        foreach (var line in groupedLines)
        {
            var g = new ConnectorAppDocumentLine()
            {
                A = line.Sum(o => o.A),
                AccountingPlanId = line.Key.AccountingPlanId,
                B = line.Sum(o => o.B),
                ConnectorAppDocumentId = line.Key.ConnectorAppDocumentId,
                HesapKodu = line.Key.HesapKodu,
                InventoryId = line.Key.InventoryId,
                Quantity = line.Sum(o => o.Quantity),
                TaxKdvCode = line.Key.TaxKdvCode,
                TaxKdvIsWitholding = line.Key.TaxKdvIsWitholding,
                TaxPercent = line.Key.TaxPercent,
                TransactionType = line.Key.TransactionType,
                WithholdingTaxCode = line.Key.WithholdingTaxCode,
                WithholdingTaxPercent = line.Key.WithholdingTaxPercent,
            };
            result.Add(g);
        }

        // Netting example: A = 100, B = 30 gives A = 70, B = 0. With A = -20, B = 50, the 20 first
        // moves to B (B = 70, A = 0), leaving only B = 70.
        foreach (var line in result)
        {
            if (line.A < 0)
            {
                line.B += line.A * -1;
                line.A = 0;
            }
            if (line.B < 0)
            {
                line.A += line.B * -1;
                line.B = 0;
            }
            if (line.A > 0 && line.B > 0)
            {
                if (line.A > line.B)
                {
                    line.A = line.A - line.B;
                    line.B = 0;
                }
                else
                {
                    line.B = line.B - line.A;
                    line.A = 0;
                }
            }
        }

        // A line whose sums cancel exactly, such as A = 40, B = 40, ends with both sides at zero
        // and is removed here.
        result = result.Where(o => !(o.A == 0 && o.B == 0)).ToList();
        return result;
    }
}
