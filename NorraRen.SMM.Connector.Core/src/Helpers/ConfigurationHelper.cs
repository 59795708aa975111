/*
 * Returns the single stored connector parameters row. It first makes sure the data folder exists
 * and the SQLite schema is migrated, and it seeds default API addresses when the table is empty.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using Microsoft.EntityFrameworkCore;

namespace NorraRen.SMM.Connector.Core.Helpers;

public class ConfigurationHelper
{
    public static ConnectorParameters GetConnectorParameters()
    {
        // SQLite creates the file but not its folder, so a fresh machine gets the Data folder here.
        Directory.CreateDirectory(ApplicationDirectories.GetDataFolder());
        using var _db = DbContextFactory.Create();
        // Migrate runs before the query so that a new or older database has the
        // ConnectorParameters table before it is read.
        _db.Database.Migrate();
        var connectorParameters = _db.ConnectorParameters.FirstOrDefault();
        // Only the first row is used. On an empty table a default row is saved and returned, so
        // later calls read that row back.
        if (connectorParameters == null)
        {
            connectorParameters = new ConnectorParameters()
            {
                ApiUrl = "https://api.connector.example/",
                DownloadApiUrl = "https://download.connector.example/",
            };
            _db.ConnectorParameters.Add(connectorParameters);
            _db.SaveChanges();
        }
        return connectorParameters;
    }
}
