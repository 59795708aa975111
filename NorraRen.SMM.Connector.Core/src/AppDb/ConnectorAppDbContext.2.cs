/*
 * Entity Framework Core context with one table per connector entity. The provider and connection
 * come from the constructor options. OnConfiguring always turns on lazy-loading proxies, so
 * virtual navigation properties load on first access.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using Microsoft.EntityFrameworkCore;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppDbContext : DbContext
{
    public ConnectorAppDbContext(DbContextOptions<ConnectorAppDbContext> options)
        : base(options)
    {
    }
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Lazy-loading proxies need every navigation property of a mapped entity to be virtual; a
        // non-virtual one makes model building throw.
        optionsBuilder.UseLazyLoadingProxies();
    }


    public DbSet<ConnectorAppDocument> ConnectorAppDocument { get; set; }
    public DbSet<ConnectorAppDocumentLine> ConnectorAppDocumentLine { get; set; }
    public DbSet<ConnectorAppAction> ConnectorAppAction { get; set; }
    public DbSet<ConnectorLucaSession> ConnectorLucaSession { get; set; }
    public DbSet<ConnectorWorker> ConnectorWorker { get; set; }
    public DbSet<ConnectorParameters> ConnectorParameters { get; set; }
    public DbSet<ConnectorAppOperatingLedgerDocument> ConnectorAppOperatingLedgerDocument { get; set; }
    public DbSet<ConnectorAppOperatingLedgerDocumentLine> ConnectorAppOperatingLedgerDocumentLine { get; set; }
}
