/*
 * Entity for an operating-ledger document prepared for one worker. It shares the source-company
 * references, status, transaction and module classification, currency and date fields of
 * ConnectorAppDocument. It adds record and type codes, header totals and its lines in a lazily
 * loaded collection.
 */
using NorraRen.SMM.Connector.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppOperatingLedgerDocument
{
    [Key]
    public Int32 Id { get; set; }

    [ForeignKey(nameof(ConnectorWorker))]
    public Int32 ConnectorWorkerId { get; set; }
    public virtual ConnectorWorker ConnectorWorker { get; set; } = null!;

    public String? TcVkn { get; set; }
    public Int32 NorraRenId { get; set; }
    public Int32 NorraRenRefCompanyId { get; set; }
    public String? NorraRenRefCompanyName { get; set; }
    public String? NorraRenRefDatabaseFolder { get; set; }
    public String? NorraRenRefTableCode { get; set; }
    public Int32 NorraRenRefYear { get; set; }

    public String? DbsDocumentTypeDbsCode { get; set; }
    public String? DbsSalesPurchaseTypeDbsCode { get; set; }
    public String? RecordCode { get; set; }
    public Int32? RefNo { get; set; }
    public String? FisNo { get; set; }
    public DocumentStatusType DocumentStatus { get; set; }
    public DocumentTransactionType TransactionType { get; set; }

    public DocumentModuleType ModuleType { get; set; }
    public string CurrencyCode { get; set; }
    public Decimal ExchangeRate { get; set; }
    public DateTime DocumentDate { get; set; }
    public string UserInvoiceNumber { get; set; }
    public DateTime ReceiptDate { get; set; }
    public String? Description { get; set; }

    /// <summary>
    /// These header totals are stored as their own columns. Nothing in this class derives them from
    /// the line amounts, so keeping them consistent with the lines is up to whoever sets them.
    /// </summary>
    public Decimal BaseAmount { get; set; }
    public Decimal TotalAmount { get; set; }
    public Decimal KdvAmount { get; set; }
    public Decimal StoppageAmount { get; set; }
    public Decimal InvoiceAmount { get; set; }

    /// <summary>
    /// This collection has no initializer either, so it is null on an instance built with new until
    /// it is assigned.
    /// </summary>
    public virtual ICollection<ConnectorAppOperatingLedgerDocumentLine> ConnectorAppOperatingLedgerDocumentLines { get; set; }
}
