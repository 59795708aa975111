/*
 * Entity for an accounting document prepared for one worker. It holds references to the source
 * company, database folder, table and year, plus status, transaction and module classification,
 * currency, rate and dates. It also has optional type ids for particular target programs, merge
 * fields, and its lines in a lazily loaded collection.
 */
using NorraRen.SMM.Connector.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppDocument
{
    [Key]
    public Int32 Id { get; set; }

    /// <summary>
    /// ForeignKey names the navigation property, making ConnectorWorkerId the column that points at
    /// ConnectorWorker.Id.
    /// </summary>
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
    public Int32? RefNo { get; set; }

    public String? FisNo { get; set; }
    public DocumentStatusType DocumentStatus { get; set; }
    public DocumentTransactionType TransactionType { get; set; }

    public DocumentModuleType ModuleType { get; set; }
    public string CurrencyCode { get; set; }
    public Decimal ExchangeRate { get; set; }
    public DateTime DocumentDate { get; set; }
    public string UserInvoiceNumber { get; set; }
    public string? ZirveReceiptType { get; set; }
    public string? GmsNetDocumentTypeId { get; set; }
    public Int32? OrkaDocumentTypeId { get; set; }
    public Int32? OrkaKdvDocumentTypeId { get; set; }
    public DateTime ReceiptDate { get; set; }
    public String? Description { get; set; }
    public String? RefDocumentNumber { get; set; }

    public String? MergeKey { get; set; }
    public DateTime? MergeReceiptDate { get; set; }
    public String? MergeDescription { get; set; }

    /// <summary>
    /// The collection has no initializer, so it is null on an instance built with new until it is
    /// assigned.
    /// </summary>
    public virtual ICollection<ConnectorAppDocumentLine> ConnectorAppDocumentLines { get; set; }
}
