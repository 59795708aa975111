/*
 * Adds a required text column, ServiceKey, to the ConnectorWorker table, removes it again on
 * rollback, and records the whole application database model as it stands once the column exists.
 * When the migration is applied, EF Core's migration runner calls Up; when it is reverted, the
 * runner calls Down. BuildTargetModel describes the entities, columns, keys, index and the one
 * relationship after this step, and EF compares that description against later model changes. The
 * column types (TEXT and INTEGER) follow the SQLite provider's storage conventions. No state is
 * shared between the three methods.
 */
using System;
using NorraRen.SMM.Connector.Core.AppDb;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorraRen.SMM.Connector.Core.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to ConnectorAppDbContext. The Migration
    /// attribute supplies the id that EF writes to its history table and uses to order migrations,
    /// so changing that string makes EF treat this as a different, unapplied migration.
    /// </summary>
    [DbContext(typeof(ConnectorAppDbContext))]
    [Migration("20241225232913_Added_ConnectorWorker_ServiceKey")]
    public class Added_ConnectorWorker_ServiceKey : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so rows already in ConnectorWorker need a value when it is
            // added. The supplied defaultValue fills them. SQLite rejects adding a NOT NULL column
            // without a non-null default, so removing it would make Up fail on an existing
            // database.
            _ = migrationBuilder.AddColumn<string>(
               name: "ServiceKey",
               table: "ConnectorWorker",
               type: "TEXT",
               nullable: false,
               defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting removes the column together with every ServiceKey value stored in it.
            // Applying Up again refills existing rows with the default only, not with the earlier
            // values.
            _ = migrationBuilder.DropColumn(
                name: "ServiceKey",
                table: "ConnectorWorker");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These annotations record how the model was configured. With lazy-loading proxies on,
            // navigation properties such as the document–line pair below load on first access.
            // Change-tracking and equality proxies are off, so change detection relies on snapshot
            // comparison.
            _ = modelBuilder
                .HasAnnotation("ProductVersion", "8.0.10")
                .HasAnnotation("Proxies:ChangeTracking", false)
                .HasAnnotation("Proxies:CheckEquality", false)
                .HasAnnotation("Proxies:LazyLoading", true);

            // The Id key is marked ValueGeneratedOnAdd with INTEGER type, so SQLite assigns it on
            // insert. The same pattern repeats for every entity in this model.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorAppAction", b =>
                {
                    _ = b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("Arguments")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // PlannedRunTime has no IsRequired call, so the column allows null, which
                    // matches the nullable DateTime. Like every DateTime here, it is stored as
                    // TEXT because SQLite has no native date type.
                    _ = b.Property<DateTime?>("PlannedRunTime")
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("RunCount")
                        .HasColumnType("INTEGER");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("ConnectorAppAction");
                });

            // ConnectorAppDocument is the parent side of the relationship configured at the end of
            // this method. Its lines reference it through ConnectorAppDocumentId.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorAppDocument", b =>
                {
                    _ = b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("CurrencyCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<DateTime>("DocumentDate")
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("DocumentStatus")
                        .HasColumnType("INTEGER");

                    // Like every decimal in this model, ExchangeRate is stored as TEXT, which the
                    // SQLite provider uses to keep decimal precision. Numeric comparison or
                    // ordering on it therefore cannot rely on plain SQL text ordering.
                    _ = b.Property<decimal>("ExchangeRate")
                        .HasColumnType("TEXT");

                    // FisNo is the only string property of this entity without IsRequired, so it
                    // is the only nullable text column in ConnectorAppDocument.
                    _ = b.Property<string>("FisNo")
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("GmsNetDocumentTypeId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("NorraRenId")
                        .HasColumnType("INTEGER");

                    _ = b.Property<int>("NorraRenRefCompanyId")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("NorraRenRefCompanyName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("NorraRenRefDatabaseFolder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("NorraRenRefTableCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("NorraRenRefYear")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("MergeDescription")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("MergeKey")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // MergeReceiptDate is nullable while ReceiptDate and DocumentDate are not. A
                    // row can exist without a merge date but must carry both of the other dates.
                    _ = b.Property<DateTime?>("MergeReceiptDate")
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("ModuleType")
                        .HasColumnType("INTEGER");

                    _ = b.Property<DateTime>("ReceiptDate")
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("RefDocumentNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // RefNo is a nullable int, so the INTEGER column accepts null. NorraRenId and
                    // the other plain int properties in this entity are NOT NULL.
                    _ = b.Property<int?>("RefNo")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("TcVkn")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("TransactionType")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("UserInvoiceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("ZirveReceiptType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("ConnectorAppDocument");
                });

            // Each line row belongs to exactly one document, as enforced by the required foreign
            // key configured below.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorAppDocumentLine", b =>
                {
                    _ = b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    _ = b.Property<decimal>("A")
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("AccountingPlanId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<decimal>("B")
                        .HasColumnType("TEXT");

                    // This is the foreign key column for the relationship declared later. Its int
                    // type (not int?) makes it NOT NULL, which matches the IsRequired on that
                    // relationship.
                    _ = b.Property<int>("ConnectorAppDocumentId")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("HesapKodu")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("InventoryId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("NorraRenId")
                        .HasColumnType("INTEGER");

                    _ = b.Property<decimal>("Quantity")
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("TaxKdvCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The SQLite provider stores bool values as INTEGER.
                    _ = b.Property<bool>("TaxKdvIsWitholding")
                        .HasColumnType("INTEGER");

                    _ = b.Property<int>("TaxPercent")
                        .HasColumnType("INTEGER");

                    _ = b.Property<int>("TransactionType")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("WithholdingTaxCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // WithholdingTaxPercent is nullable while TaxPercent is not. A line can omit a
                    // withholding percentage, but its WithholdingTaxCode string is still required.
                    _ = b.Property<int?>("WithholdingTaxPercent")
                        .HasColumnType("INTEGER");

                    _ = b.HasKey("Id");

                    // The index on the foreign key speeds up fetching a document's lines. It also
                    // speeds up the cascade delete that removes them when the document is deleted.
                    _ = b.HasIndex("ConnectorAppDocumentId");

                    _ = b.ToTable("ConnectorAppDocumentLine");
                });

            // ConnectorLucaSession has three required text columns besides its key, and no
            // relationship to any other entity.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorLucaSession", b =>
                {
                    _ = b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("CustomerNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("ConnectorLucaSession");
                });

            // ConnectorParameters holds two required text columns beside its key and is not linked
            // to other entities.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorParameters", b =>
                {
                    _ = b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("ApiUrl")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("DownloadApiUrl")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("ConnectorParameters");
                });

            // The ConnectorWorker definition here is the table's shape after Up has run. It
            // therefore already includes ServiceKey.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorWorker", b =>
                {
                    _ = b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("AccessToken")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("ApplicationType")
                        .HasColumnType("INTEGER");

                    _ = b.Property<int>("ConnectorWorkerStatus")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("MikroKomGmsNetDataPath")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("ServiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // This property matches the column added in Up: TEXT and required. The model
                    // and the schema agree only after this migration is applied.
                    _ = b.Property<string>("ServiceKey")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("ServiceName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("ServicePath")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("SqlDatabaseName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("SqlDatabasePassword")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("SqlDatabaseUser")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // SqlIntegratedSecurity is a bool stored as INTEGER and is NOT NULL, so every
                    // worker row holds an explicit value for it.
                    _ = b.Property<bool>("SqlIntegratedSecurity")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("SqlServerName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<int>("UserId")
                        .HasColumnType("INTEGER");

                    _ = b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.Property<string>("ZirveDataPath")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    _ = b.HasKey("Id");

                    _ = b.ToTable("ConnectorWorker");
                });

            // The relationship is declared after all entity blocks, so both ends already exist in
            // the model. IsRequired forbids a line without a document, and Cascade means deleting
            // a document also deletes all its lines.
            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorAppDocumentLine", b =>
                {
                    _ = b.HasOne("NorraRen.SMM.Connector.Core.AppDb.ConnectorAppDocument", "ConnectorAppDocument")
                        .WithMany("ConnectorAppDocumentLines")
                        .HasForeignKey("ConnectorAppDocumentId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Naming the ConnectorAppDocument navigation lets a line reach its parent
                    // object. With lazy loading enabled, the parent is loaded on first access.
                    _ = b.Navigation("ConnectorAppDocument");
                });

            _ = modelBuilder.Entity("NorraRen.SMM.Connector.Core.AppDb.ConnectorAppDocument", b =>
                {
                    // This registers the collection side of the same relationship, so a document
                    // exposes its lines through ConnectorAppDocumentLines.
                    _ = b.Navigation("ConnectorAppDocumentLines");
                });
        }
    }
}
