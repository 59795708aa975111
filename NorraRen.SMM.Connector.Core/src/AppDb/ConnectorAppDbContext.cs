/*
 * Entity Framework Core context with one table set for each connector entity. Options come in
 * through the constructor. Lazy-loading proxies are switched on, so the virtual navigation
 * properties on these entities load the first time they are read.
 */
using Microsoft.EntityFrameworkCore;

namespace NorraRen.SMM.Connector.Core.AppDb;

public class ConnectorAppDbContext : DbContext
{
    public ConnectorAppDbContext(DbContextOptions<ConnectorAppDbContext> options) : base(options)
    {
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Proxies work only for navigation properties declared virtual, which is how the entities
        // here declare them.
        optionsBuilder.UseLazyLoadingProxies();
    }
    /// <summary>
    /// The null! initializers only satisfy nullable checks; DbContext assigns these sets itself.
    /// </summary>
    public DbSet<ConnectorAppDocument> ConnectorAppDocument { get; set; } = null!;
    public DbSet<ConnectorAppDocumentLine> ConnectorAppDocumentLine { get; set; } = null!;
    public DbSet<ConnectorAppAction> ConnectorAppAction { get; set; } = null!;
    public DbSet<ConnectorLucaSession> ConnectorLucaSession { get; set; } = null!;
    public DbSet<ConnectorWorker> ConnectorWorker { get; set; } = null!;
    public DbSet<ConnectorParameters> ConnectorParameters { get; set; } = null!;
    public DbSet<ConnectorAppOperatingLedgerDocument> ConnectorAppOperatingLedgerDocument { get; set; } = null!;
    public DbSet<ConnectorAppOperatingLedgerDocumentLine> ConnectorAppOperatingLedgerDocumentLine { get; set; } = null!;
}
