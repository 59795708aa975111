/*
 * Builds a new context on the SQLite database file at the path ApplicationDirectories returns;
 * each call gives a separate instance.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using Microsoft.EntityFrameworkCore;


namespace NorraRen.SMM.Connector.Core.Core;

public class DbContextFactory
{
    public static ConnectorAppDbContext Create()
    {
        var optionsBuilder = new DbContextOptionsBuilder<ConnectorAppDbContext>();
        optionsBuilder.UseSqlite($"Data Source={ApplicationDirectories.GetDatabasePath()}");
        return new ConnectorAppDbContext(optionsBuilder.Options);
    }
}
