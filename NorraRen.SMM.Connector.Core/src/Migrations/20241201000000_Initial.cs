/*
 * Creates the connector's first SQLite schema, six tables: ConnectorAppAction,
 * ConnectorAppDocument with its ConnectorAppDocumentLine rows, ConnectorLucaSession,
 * ConnectorParameters and ConnectorWorker. Only the line table refers to another table, through a
 * cascading foreign key to its document with an index on that key; the rest stand alone, and
 * nothing yet ties rows to a worker. Every table has an autoincrementing integer Id, and most
 * columns are NOT NULL, which Added_CurrentModel later loosens. Down drops the same tables, taking
 * the line table out before the document table it refers to.
 */
using System;
using NorraRen.SMM.Connector.Core.AppDb;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorraRen.SMM.Connector.Core.Migrations
{
    /// <summary>
    /// The first schema, as the model recorded by Added_ConnectorWorker_ServiceKey has it before
    /// ServiceKey.
    /// </summary>
    [DbContext(typeof(ConnectorAppDbContext))]
    [Migration("20241201000000_Initial")]
    public class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Sqlite:Autoincrement annotation makes Id an INTEGER PRIMARY KEY AUTOINCREMENT,
            // so SQLite hands out increasing ids and does not reuse the id of a deleted row.
            // PlannedRunTime is the only nullable column; RunCount must always hold a value.
            migrationBuilder.CreateTable(
                name: "ConnectorAppAction",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Action = table.Column<string>(type: "TEXT", nullable: false),
                    Arguments = table.Column<string>(type: "TEXT", nullable: false),
                    PlannedRunTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RunCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // On SQLite an INTEGER PRIMARY KEY column is the table's rowid, so a lookup by
                    // Id goes straight to the row.
                    table.PrimaryKey("PK_ConnectorAppAction", x => x.Id);
                });

            // Decimals such as ExchangeRate, and DateTime values such as DocumentDate, are stored
            // as TEXT by the SQLite provider: decimal digits stay exact, but SQLite compares these
            // columns as text, not as numbers. Only RefNo, FisNo and MergeReceiptDate may be null
            // here; every other column, including all the merge and reference text columns, has to
            // be filled.
            migrationBuilder.CreateTable(
                name: "ConnectorAppDocument",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TcVkn = table.Column<string>(type: "TEXT", nullable: false),
                    NorraRenId = table.Column<int>(type: "INTEGER", nullable: false),
                    NorraRenRefCompanyId = table.Column<int>(type: "INTEGER", nullable: false),
                    NorraRenRefCompanyName = table.Column<string>(type: "TEXT", nullable: false),
                    NorraRenRefDatabaseFolder = table.Column<string>(type: "TEXT", nullable: false),
                    NorraRenRefTableCode = table.Column<string>(type: "TEXT", nullable: false),
                    NorraRenRefYear = table.Column<int>(type: "INTEGER", nullable: false),
                    RefNo = table.Column<int>(type: "INTEGER", nullable: true),
                    FisNo = table.Column<string>(type: "TEXT", nullable: true),
                    DocumentStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    TransactionType = table.Column<int>(type: "INTEGER", nullable: false),
                    ModuleType = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrencyCode = table.Column<string>(type: "TEXT", nullable: false),
                    ExchangeRate = table.Column<decimal>(type: "TEXT", nullable: false),
                    DocumentDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserInvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    ZirveReceiptType = table.Column<string>(type: "TEXT", nullable: false),
                    GmsNetDocumentTypeId = table.Column<string>(type: "TEXT", nullable: false),
                    ReceiptDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    RefDocumentNumber = table.Column<string>(type: "TEXT", nullable: false),
                    MergeKey = table.Column<string>(type: "TEXT", nullable: false),
                    MergeReceiptDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    MergeDescription = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectorAppDocument", x => x.Id);
                });

            // Username, Password and CustomerNumber sit in a table with no link to any worker;
            // Added_CurrentModel later adds ConnectorWorkerId here. All three text columns are
            // required in this schema.
            migrationBuilder.CreateTable(
                name: "ConnectorLucaSession",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Username = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerNumber = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectorLucaSession", x => x.Id);
                });

            // Both URL columns are required; Added_CurrentModel leaves this table unchanged.
            migrationBuilder.CreateTable(
                name: "ConnectorParameters",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ApiUrl = table.Column<string>(type: "TEXT", nullable: false),
                    DownloadApiUrl = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectorParameters", x => x.Id);
                });

            // Every ConnectorWorker column is NOT NULL here; SqlIntegratedSecurity is a bool
            // stored as INTEGER 0 or 1. ServiceId has neither an index nor a unique constraint, so
            // the schema alone allows two rows with the same ServiceId.
            migrationBuilder.CreateTable(
                name: "ConnectorWorker",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    ServiceId = table.Column<string>(type: "TEXT", nullable: false),
                    ServiceName = table.Column<string>(type: "TEXT", nullable: false),
                    ConnectorWorkerStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    ServicePath = table.Column<string>(type: "TEXT", nullable: false),
                    ApplicationType = table.Column<int>(type: "INTEGER", nullable: false),
                    AccessToken = table.Column<string>(type: "TEXT", nullable: false),
                    Username = table.Column<string>(type: "TEXT", nullable: false),
                    SqlServerName = table.Column<string>(type: "TEXT", nullable: false),
                    SqlDatabaseName = table.Column<string>(type: "TEXT", nullable: false),
                    SqlDatabaseUser = table.Column<string>(type: "TEXT", nullable: false),
                    SqlDatabasePassword = table.Column<string>(type: "TEXT", nullable: false),
                    SqlIntegratedSecurity = table.Column<bool>(type: "INTEGER", nullable: false),
                    MikroKomGmsNetDataPath = table.Column<string>(type: "TEXT", nullable: false),
                    ZirveDataPath = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Nothing in this schema refers to ConnectorWorker; Added_CurrentModel makes
                    // four tables point at this key.
                    table.PrimaryKey("PK_ConnectorWorker", x => x.Id);
                });

            // Each line belongs to one document through ConnectorAppDocumentId;
            // WithholdingTaxPercent is the only nullable column, and the decimal columns, Quantity
            // included, are stored as TEXT like those on the document.
            migrationBuilder.CreateTable(
                name: "ConnectorAppDocumentLine",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConnectorAppDocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    TransactionType = table.Column<int>(type: "INTEGER", nullable: false),
                    NorraRenId = table.Column<int>(type: "INTEGER", nullable: false),
                    AccountingPlanId = table.Column<string>(type: "TEXT", nullable: false),
                    InventoryId = table.Column<string>(type: "TEXT", nullable: false),
                    TaxKdvCode = table.Column<string>(type: "TEXT", nullable: false),
                    TaxPercent = table.Column<int>(type: "INTEGER", nullable: false),
                    TaxKdvIsWitholding = table.Column<bool>(type: "INTEGER", nullable: false),
                    WithholdingTaxCode = table.Column<string>(type: "TEXT", nullable: false),
                    WithholdingTaxPercent = table.Column<int>(type: "INTEGER", nullable: true),
                    HesapKodu = table.Column<string>(type: "TEXT", nullable: false),
                    B = table.Column<decimal>(type: "TEXT", nullable: false),
                    A = table.Column<decimal>(type: "TEXT", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectorAppDocumentLine", x => x.Id);
                    // Cascade delete: removing a ConnectorAppDocument row removes all its lines,
                    // and while SQLite enforces foreign keys a line cannot point at a document Id
                    // that does not exist.
                    table.ForeignKey(
                        name: "FK_ConnectorAppDocumentLine_ConnectorAppDocument_ConnectorAppDocumentId",
                        column: x => x.ConnectorAppDocumentId,
                        principalTable: "ConnectorAppDocument",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The non-unique index on ConnectorAppDocumentId lets SQLite fetch or cascade-delete
            // one document's lines without scanning the whole line table.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectorAppDocumentLine_ConnectorAppDocumentId",
                table: "ConnectorAppDocumentLine",
                column: "ConnectorAppDocumentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops every table Up created; the keys and the index go with their tables, so
            // none is dropped by name.
            migrationBuilder.DropTable(name: "ConnectorAppAction");
            // ConnectorAppDocumentLine must go before ConnectorAppDocument, since its foreign key
            // refers to that table; the other drops need no particular order.
            migrationBuilder.DropTable(name: "ConnectorAppDocumentLine");
            migrationBuilder.DropTable(name: "ConnectorLucaSession");
            migrationBuilder.DropTable(name: "ConnectorParameters");
            migrationBuilder.DropTable(name: "ConnectorWorker");
            // ConnectorAppDocument is dropped last, once no table refers to it.
            migrationBuilder.DropTable(name: "ConnectorAppDocument");
        }
    }
}
