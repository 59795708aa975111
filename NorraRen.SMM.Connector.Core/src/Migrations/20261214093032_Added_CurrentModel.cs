/*
 * Ties the connector's data to individual worker records and loosens the schema: it makes most
 * text columns nullable, adds a ConnectorWorkerId to the action, document and Luca session tables
 * with cascading foreign keys and indexes, adds a few optional columns, and creates the operating
 * ledger document and line tables. Its alterations target tables Initial creates, so it runs after
 * Initial, and it also expects a ServiceKey column already on ConnectorWorker. On SQLite, EF Core
 * carries out most of these alterations by rebuilding the affected table and copying its rows.
 * Down undoes each step, dropping keys and indexes before the tables and columns they depend on.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorraRen.SMM.Connector.Core.Migrations
{
    /// <inheritdoc />
    public partial class Added_CurrentModel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Widens ZirveDataPath to nullable. SQLite cannot change a column's nullability in
            // place, so EF Core rebuilds ConnectorWorker: it creates a table with the new
            // definition, copies the rows across, drops the old table and renames the new one.
            // oldClrType and oldType describe the column as it was, which lets the step be
            // compared and reversed.
            migrationBuilder.AlterColumn<string>(
                name: "ZirveDataPath",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // Going from NOT NULL to nullable only widens what the column accepts, so every row
            // already stored fits unchanged and no value needs filling in on the way up.
            migrationBuilder.AlterColumn<string>(
                name: "Username",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // After this, code reading ConnectorWorker rows has to expect null in SqlServerName
            // and in the SQL connection columns that follow.
            migrationBuilder.AlterColumn<string>(
                name: "SqlServerName",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // SqlDatabaseUser, SqlDatabasePassword and SqlDatabaseName change the same way, while
            // SqlIntegratedSecurity, a bool stored as INTEGER, stays NOT NULL.
            migrationBuilder.AlterColumn<string>(
                name: "SqlDatabaseUser",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // A worker row can now be saved without any SqlDatabasePassword value.
            migrationBuilder.AlterColumn<string>(
                name: "SqlDatabasePassword",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "SqlDatabaseName",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // ServicePath and ServiceName become optional in the same way, so a worker row can now
            // be saved with neither set.
            migrationBuilder.AlterColumn<string>(
                name: "ServicePath",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "ServiceName",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // Initial creates no ServiceKey column, so this step needs ServiceKey to exist on
            // ConnectorWorker already when the migration runs.
            migrationBuilder.AlterColumn<string>(
                name: "ServiceKey",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // ServiceId, the value WorkerHost takes from the executable's folder name, may now be
            // null in stored rows.
            migrationBuilder.AlterColumn<string>(
                name: "ServiceId",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // MikroKomGmsNetDataPath joins ZirveDataPath as nullable, so neither data path has to
            // be filled in for a worker.
            migrationBuilder.AlterColumn<string>(
                name: "MikroKomGmsNetDataPath",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // AccessToken is the last ConnectorWorker text column relaxed; UserId,
            // ConnectorWorkerStatus and ApplicationType stay NOT NULL integers.
            migrationBuilder.AlterColumn<string>(
                name: "AccessToken",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // LastUpdateTryDate is added as a nullable TEXT date without a default, so every
            // existing worker gets NULL; SQLite can append such a column with a plain ALTER TABLE
            // ADD COLUMN.
            migrationBuilder.AddColumn<DateTime>(
                name: "LastUpdateTryDate",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: true);

            // The three ConnectorLucaSession text columns become nullable next, which again means
            // a rebuild of that table with its rows copied over.
            migrationBuilder.AlterColumn<string>(
                name: "Username",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // Only nullability changes; the column keeps its TEXT type, and its values are carried
            // over by the rebuild.
            migrationBuilder.AlterColumn<string>(
                name: "Password",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // CustomerNumber is relaxed as well, leaving no required text column on
            // ConnectorLucaSession.
            migrationBuilder.AlterColumn<string>(
                name: "CustomerNumber",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // ApplicationKey is new and nullable, so sessions already stored start with no key.
            migrationBuilder.AddColumn<string>(
                name: "ApplicationKey",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: true);

            // SQLite refuses to add a NOT NULL column without a non-null default, so defaultValue
            // 0 is required here; each session row that existed before the migration gets
            // ConnectorWorkerId = 0.
            migrationBuilder.AddColumn<int>(
                name: "ConnectorWorkerId",
                table: "ConnectorLucaSession",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // WithholdingTaxCode becomes nullable, matching WithholdingTaxPercent, which Initial
            // already created nullable; a line can now carry neither withholding value.
            migrationBuilder.AlterColumn<string>(
                name: "WithholdingTaxCode",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // TaxKdvCode may now be null while TaxPercent stays a NOT NULL integer, so a line
            // without a code still stores a percent.
            migrationBuilder.AlterColumn<string>(
                name: "TaxKdvCode",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // InventoryId, HesapKodu and AccountingPlanId follow the same pattern, leaving every
            // text column of ConnectorAppDocumentLine nullable.
            migrationBuilder.AlterColumn<string>(
                name: "InventoryId",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "HesapKodu",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "AccountingPlanId",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // The new Description column on lines is nullable with no default, so existing lines
            // read back null.
            migrationBuilder.AddColumn<string>(
                name: "Description",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: true);

            // From here the ConnectorAppDocument text columns are relaxed, which rebuilds that
            // table; CurrencyCode and UserInvoiceNumber are left NOT NULL.
            migrationBuilder.AlterColumn<string>(
                name: "ZirveReceiptType",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // TcVkn becomes nullable here, the same as the TcVkn column the ledger document table
            // is created with below.
            migrationBuilder.AlterColumn<string>(
                name: "TcVkn",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // RefDocumentNumber may now be null alongside FisNo, which Initial already allowed to
            // be null.
            migrationBuilder.AlterColumn<string>(
                name: "RefDocumentNumber",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // The three NorraRenRef text columns become nullable, while NorraRenRefCompanyId and
            // NorraRenRefYear stay NOT NULL integers.
            migrationBuilder.AlterColumn<string>(
                name: "NorraRenRefTableCode",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "NorraRenRefDatabaseFolder",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "NorraRenRefCompanyName",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // With MergeKey and MergeDescription nullable, all three merge columns allow null,
            // since MergeReceiptDate was nullable from Initial.
            migrationBuilder.AlterColumn<string>(
                name: "MergeKey",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "MergeDescription",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // With GmsNetDocumentTypeId and ZirveReceiptType relaxed and OrkaDocumentTypeId and
            // OrkaKdvDocumentTypeId added as nullable below, none of these four columns is
            // required.
            migrationBuilder.AlterColumn<string>(
                name: "GmsNetDocumentTypeId",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // Description is the last document column relaxed; DocumentDate, ReceiptDate,
            // ExchangeRate and the status, transaction and module type integers stay required.
            migrationBuilder.AlterColumn<string>(
                name: "Description",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // As on the session table, existing documents receive ConnectorWorkerId = 0 through
            // the default, which SQLite requires when adding a NOT NULL column.
            migrationBuilder.AddColumn<int>(
                name: "ConnectorWorkerId",
                table: "ConnectorAppDocument",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // OrkaDocumentTypeId and OrkaKdvDocumentTypeId are nullable integers without defaults,
            // so existing documents hold NULL in both.
            migrationBuilder.AddColumn<int>(
                name: "OrkaDocumentTypeId",
                table: "ConnectorAppDocument",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "OrkaKdvDocumentTypeId",
                table: "ConnectorAppDocument",
                type: "INTEGER",
                nullable: true);

            // After Arguments and Action are relaxed, only Id, RunCount and the new
            // ConnectorWorkerId remain NOT NULL on ConnectorAppAction.
            migrationBuilder.AlterColumn<string>(
                name: "Arguments",
                table: "ConnectorAppAction",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            migrationBuilder.AlterColumn<string>(
                name: "Action",
                table: "ConnectorAppAction",
                type: "TEXT",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "TEXT");

            // Every action row present before the migration gets ConnectorWorkerId = 0 from this
            // default.
            migrationBuilder.AddColumn<int>(
                name: "ConnectorWorkerId",
                table: "ConnectorAppAction",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // The ledger table is created with its foreign key inline, so unlike the existing
            // tables it needs no later AddForeignKey and no rebuild. Amounts are decimals stored
            // as TEXT, which keeps their digits exact but makes SQLite compare them as text.
            migrationBuilder.CreateTable(
                name: "ConnectorAppOperatingLedgerDocument",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConnectorWorkerId = table.Column<int>(type: "INTEGER", nullable: false),
                    TcVkn = table.Column<string>(type: "TEXT", nullable: true),
                    NorraRenId = table.Column<int>(type: "INTEGER", nullable: false),
                    NorraRenRefCompanyId = table.Column<int>(type: "INTEGER", nullable: false),
                    NorraRenRefCompanyName = table.Column<string>(type: "TEXT", nullable: true),
                    NorraRenRefDatabaseFolder = table.Column<string>(type: "TEXT", nullable: true),
                    NorraRenRefTableCode = table.Column<string>(type: "TEXT", nullable: true),
                    NorraRenRefYear = table.Column<int>(type: "INTEGER", nullable: false),
                    DbsDocumentTypeDbsCode = table.Column<string>(type: "TEXT", nullable: true),
                    DbsSalesPurchaseTypeDbsCode = table.Column<string>(type: "TEXT", nullable: true),
                    RecordCode = table.Column<string>(type: "TEXT", nullable: true),
                    RefNo = table.Column<int>(type: "INTEGER", nullable: true),
                    FisNo = table.Column<string>(type: "TEXT", nullable: true),
                    DocumentStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    TransactionType = table.Column<int>(type: "INTEGER", nullable: false),
                    ModuleType = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrencyCode = table.Column<string>(type: "TEXT", nullable: false),
                    ExchangeRate = table.Column<decimal>(type: "TEXT", nullable: false),
                    DocumentDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserInvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    ReceiptDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    BaseAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    TotalAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    KdvAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    StoppageAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    InvoiceAmount = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectorAppOperatingLedgerDocument", x => x.Id);
                    // Cascade delete: removing a ConnectorWorker row removes its ledger documents
                    // and, through the line table's own cascade below, their lines as well.
                    table.ForeignKey(
                        name: "FK_ConnectorAppOperatingLedgerDocument_ConnectorWorker_ConnectorWorkerId",
                        column: x => x.ConnectorWorkerId,
                        principalTable: "ConnectorWorker",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Ledger lines keep TaxKdvPercent NOT NULL, while the withholding and stoppage
            // percents and every text column may be null.
            migrationBuilder.CreateTable(
                name: "ConnectorAppOperatingLedgerDocumentLine",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConnectorAppOperatingLedgerDocumentId = table.Column<int>(type: "INTEGER", nullable: false),
                    DbsRecordTypeDbsCode = table.Column<string>(type: "TEXT", nullable: true),
                    DbsRecordSubTypeDbsCode = table.Column<string>(type: "TEXT", nullable: true),
                    TaxKdvCode = table.Column<string>(type: "TEXT", nullable: true),
                    TaxKdvPercent = table.Column<int>(type: "INTEGER", nullable: false),
                    AppWithholdingTaxCodeDescription = table.Column<string>(type: "TEXT", nullable: true),
                    WithholdingTaxPercent = table.Column<int>(type: "INTEGER", nullable: true),
                    AppStoppageTaxCodeDescription = table.Column<string>(type: "TEXT", nullable: true),
                    StoppageTaxPercent = table.Column<int>(type: "INTEGER", nullable: true),
                    BaseAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    TotalAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    KdvAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    StoppageAmount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConnectorAppOperatingLedgerDocumentLine", x => x.Id);
                    // A ledger line must point at an existing ledger document while SQLite
                    // enforces foreign keys, and it is deleted together with that document.
                    table.ForeignKey(
                        name: "FK_ConnectorAppOperatingLedgerDocumentLine_ConnectorAppOperatingLedgerDocument_ConnectorAppOperatingLedgerDocumentId",
                        column: x => x.ConnectorAppOperatingLedgerDocumentId,
                        principalTable: "ConnectorAppOperatingLedgerDocument",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each new ConnectorWorkerId column gets a non-unique index, so finding or
            // cascade-deleting one worker's rows does not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectorLucaSession_ConnectorWorkerId",
                table: "ConnectorLucaSession",
                column: "ConnectorWorkerId");

            // Documents and actions get the same kind of index on their new ConnectorWorkerId.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectorAppDocument_ConnectorWorkerId",
                table: "ConnectorAppDocument",
                column: "ConnectorWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_ConnectorAppAction_ConnectorWorkerId",
                table: "ConnectorAppAction",
                column: "ConnectorWorkerId");

            // The ledger document's ConnectorWorkerId is indexed too, though its foreign key came
            // with CreateTable.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectorAppOperatingLedgerDocument_ConnectorWorkerId",
                table: "ConnectorAppOperatingLedgerDocument",
                column: "ConnectorWorkerId");

            // The index on the ledger line's document key serves the same purpose for the lines of
            // one ledger document.
            migrationBuilder.CreateIndex(
                name: "IX_ConnectorAppOperatingLedgerDocumentLine_ConnectorAppOperatingLedgerDocumentId",
                table: "ConnectorAppOperatingLedgerDocumentLine",
                column: "ConnectorAppOperatingLedgerDocumentId");

            // SQLite cannot add a constraint to an existing table, so EF Core rebuilds
            // ConnectorAppAction to attach this cascading key; deleting a worker then deletes its
            // actions.
            migrationBuilder.AddForeignKey(
                name: "FK_ConnectorAppAction_ConnectorWorker_ConnectorWorkerId",
                table: "ConnectorAppAction",
                column: "ConnectorWorkerId",
                principalTable: "ConnectorWorker",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // With this key, deleting one ConnectorWorker cascades to its documents and, through
            // Initial's key on ConnectorAppDocumentLine, to every line of those documents.
            migrationBuilder.AddForeignKey(
                name: "FK_ConnectorAppDocument_ConnectorWorker_ConnectorWorkerId",
                table: "ConnectorAppDocument",
                column: "ConnectorWorkerId",
                principalTable: "ConnectorWorker",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Luca sessions are likewise removed together with the worker they belong to.
            migrationBuilder.AddForeignKey(
                name: "FK_ConnectorLucaSession_ConnectorWorker_ConnectorWorkerId",
                table: "ConnectorLucaSession",
                column: "ConnectorWorkerId",
                principalTable: "ConnectorWorker",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down starts by dropping the three foreign keys added to existing tables, because the
            // ConnectorWorkerId columns they use are dropped further down; on SQLite each drop is
            // another table rebuild.
            migrationBuilder.DropForeignKey(
                name: "FK_ConnectorAppAction_ConnectorWorker_ConnectorWorkerId",
                table: "ConnectorAppAction");

            migrationBuilder.DropForeignKey(
                name: "FK_ConnectorAppDocument_ConnectorWorker_ConnectorWorkerId",
                table: "ConnectorAppDocument");

            migrationBuilder.DropForeignKey(
                name: "FK_ConnectorLucaSession_ConnectorWorker_ConnectorWorkerId",
                table: "ConnectorLucaSession");

            // The line table goes first because its foreign key refers to the ledger document
            // table.
            migrationBuilder.DropTable(
                name: "ConnectorAppOperatingLedgerDocumentLine");

            // Dropping the ledger tables takes their inline foreign keys and their two indexes
            // with them, so no ledger index is dropped by name.
            migrationBuilder.DropTable(
                name: "ConnectorAppOperatingLedgerDocument");

            // Only indexes on tables that survive the rollback are dropped by name, each before
            // the ConnectorWorkerId column it covers.
            migrationBuilder.DropIndex(
                name: "IX_ConnectorLucaSession_ConnectorWorkerId",
                table: "ConnectorLucaSession");

            migrationBuilder.DropIndex(
                name: "IX_ConnectorAppDocument_ConnectorWorkerId",
                table: "ConnectorAppDocument");

            migrationBuilder.DropIndex(
                name: "IX_ConnectorAppAction_ConnectorWorkerId",
                table: "ConnectorAppAction");

            // Dropping columns added in Up discards what they hold: LastUpdateTryDate,
            // ApplicationKey, line Description and the two Orka type ids are lost, and running Up
            // again brings them back as NULL.
            migrationBuilder.DropColumn(
                name: "LastUpdateTryDate",
                table: "ConnectorWorker");

            migrationBuilder.DropColumn(
                name: "ApplicationKey",
                table: "ConnectorLucaSession");

            // Dropping ConnectorWorkerId loses each session's link to its worker; a later Up would
            // set it to 0 again.
            migrationBuilder.DropColumn(
                name: "ConnectorWorkerId",
                table: "ConnectorLucaSession");

            migrationBuilder.DropColumn(
                name: "Description",
                table: "ConnectorAppDocumentLine");

            // Documents lose their worker link the same way.
            migrationBuilder.DropColumn(
                name: "ConnectorWorkerId",
                table: "ConnectorAppDocument");

            migrationBuilder.DropColumn(
                name: "OrkaDocumentTypeId",
                table: "ConnectorAppDocument");

            migrationBuilder.DropColumn(
                name: "OrkaKdvDocumentTypeId",
                table: "ConnectorAppDocument");

            // With ConnectorWorkerId gone from actions, no table keeps a column added by Up.
            migrationBuilder.DropColumn(
                name: "ConnectorWorkerId",
                table: "ConnectorAppAction");

            // The alterations now run in reverse, restoring NOT NULL on each column Up relaxed.
            // oldNullable: true records the state being left, and defaultValue gives each column a
            // value to fall back on now that null is no longer allowed.
            migrationBuilder.AlterColumn<string>(
                name: "ZirveDataPath",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // Username and the other ConnectorWorker text columns follow, each with its own
            // AlterColumn, applied on SQLite by rebuilding ConnectorWorker.
            migrationBuilder.AlterColumn<string>(
                name: "Username",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "SqlServerName",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "SqlDatabaseUser",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "SqlDatabasePassword",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "SqlDatabaseName",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "ServicePath",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "ServiceName",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // ServiceKey is made NOT NULL again but not dropped, because Up did not add it; the
            // column stays on ConnectorWorker after the rollback.
            migrationBuilder.AlterColumn<string>(
                name: "ServiceKey",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // ServiceId returns to NOT NULL, as Initial created it.
            migrationBuilder.AlterColumn<string>(
                name: "ServiceId",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "MikroKomGmsNetDataPath",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "AccessToken",
                table: "ConnectorWorker",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // The Luca session columns are restored next, in the same table order Up used:
            // ConnectorWorker, ConnectorLucaSession, ConnectorAppDocumentLine,
            // ConnectorAppDocument, ConnectorAppAction.
            migrationBuilder.AlterColumn<string>(
                name: "Username",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "Password",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "CustomerNumber",
                table: "ConnectorLucaSession",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // The line table's five text columns regain NOT NULL; WithholdingTaxPercent keeps the
            // nullable type Initial gave it.
            migrationBuilder.AlterColumn<string>(
                name: "WithholdingTaxCode",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "TaxKdvCode",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "InventoryId",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "HesapKodu",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "AccountingPlanId",
                table: "ConnectorAppDocumentLine",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // Restoring NOT NULL on ConnectorAppDocument is another rebuild of that table, with
            // its rows copied across.
            migrationBuilder.AlterColumn<string>(
                name: "ZirveReceiptType",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "TcVkn",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "RefDocumentNumber",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "NorraRenRefTableCode",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "NorraRenRefDatabaseFolder",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "NorraRenRefCompanyName",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "MergeKey",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // MergeReceiptDate is not touched, so after Down it stays nullable, as in Initial.
            migrationBuilder.AlterColumn<string>(
                name: "MergeDescription",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "GmsNetDocumentTypeId",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "Description",
                table: "ConnectorAppDocument",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "Arguments",
                table: "ConnectorAppAction",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);

            // Action is the last step; after it every column Initial created has its original
            // nullability again, and ServiceKey is NOT NULL.
            migrationBuilder.AlterColumn<string>(
                name: "Action",
                table: "ConnectorAppAction",
                type: "TEXT",
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldNullable: true);
        }
    }
}
