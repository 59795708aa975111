/*
 * Builds a ConnectorAppDbContext outside dependency injection. It points the context at the SQLite
 * file whose path ApplicationDirectories supplies.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using Microsoft.EntityFrameworkCore;

namespace NorraRen.SMM.Connector.Core.Core;

public class DbContextFactory
{
    public static ConnectorAppDbContext Create()
    {
        var optionsBuilder = new DbContextOptionsBuilder<ConnectorAppDbContext>();
        optionsBuilder.UseSqlite("Data Source=" + ApplicationDirectories.GetDatabasePath());
        return new ConnectorAppDbContext(optionsBuilder.Options);
    }
}
