/*
 * Merges document lines and nets their two amounts. GroupLines may first blank the VAT and
 * withholding fields of VAT lines in place. It then groups by account, tax settings, type,
 * document, account code and inventory, and sums A, B and Quantity in each group. Each merged line
 * keeps only the difference on its larger side, and lines that net to zero are dropped.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Model;


namespace NorraRen.SMM.Connector.Core.Helpers;
    public static class DocumentHelper
    {
        public static System.Collections.Generic.List<ConnectorAppDocumentLine> GroupLines(System.Collections.Generic.List<ConnectorAppDocumentLine> Lines, bool RemoveWitholdingTaxFromTaxLines)
        {
            var newLines = new System.Collections.Generic.List<ConnectorAppDocumentLine>();
            foreach (var line in Lines)
            {
                // This changes the caller's line objects, not copies, so their tax fields stay
                // blank after the call; once those fields are cleared, VAT lines that differ only
                // in tax settings fall into one group.
                if (RemoveWitholdingTaxFromTaxLines)
                {
                    if (line.TransactionType == DocumentLineTransactionType.Kdv)
                    {
                        line.WithholdingTaxCode = "";
                        line.WithholdingTaxPercent = null;
                        line.TaxKdvIsWitholding = false;
                        line.TaxKdvCode = "";
                        line.TaxPercent = 0;
                    }

                }
            }
            // Description and NorraRenId are not part of the key and are not copied, so merged
            // lines carry neither.
            foreach (var group in Lines.GroupBy(o => new { o.AccountingPlanId, o.TaxPercent, o.TaxKdvCode, o.WithholdingTaxCode, o.WithholdingTaxPercent, o.TaxKdvIsWitholding, o.TransactionType, o.ConnectorAppDocumentId, o.HesapKodu,o.InventoryId }))
            {
                newLines.Add(new ConnectorAppDocumentLine()
                {
                    A = group.Sum(o => o.A),
                    AccountingPlanId = group.Key.AccountingPlanId,
                    B = group.Sum(o => o.B),
                    ConnectorAppDocumentId = group.Key.ConnectorAppDocumentId,
                    HesapKodu = group.Key.HesapKodu,
                    InventoryId = group.Key.InventoryId,
                    Quantity = group.Sum(o => o.Quantity),
                    TaxKdvCode = group.Key.TaxKdvCode,
                    TaxKdvIsWitholding = group.Key.TaxKdvIsWitholding,
                    TaxPercent = group.Key.TaxPercent,
                    TransactionType = group.Key.TransactionType,
                    WithholdingTaxCode = group.Key.WithholdingTaxCode,
                    WithholdingTaxPercent = group.Key.WithholdingTaxPercent

                });
            }
            // A negative side moves to the other side as a positive amount, then the smaller side
            // is subtracted from the larger. Example: A = 100, B = -30 gives A 130, B 0; A = 100,
            // B = 40 gives A 60, B 0.
            foreach (var line in newLines)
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
                // When both sides are equal, the else branch zeroes both, and the filter below
                // removes the line.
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
            newLines = newLines.Where(o => (o.A != 0) || o.B != 0).ToList();
            return newLines;
        }

    }
