/*
 * Returns the connector parameters row after applying any pending migrations to the SQLite
 * database. If the table is empty, it inserts and saves a row with default API and download URLs,
 * so later calls read that row back.
 */
using NorraRen.SMM.Connector.Core.AppDb;
using NorraRen.SMM.Connector.Core.Core;
using NorraRen.SMM.Connector.Model;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System.Linq;

namespace NorraRen.SMM.Connector.Core.Helpers
{
    public class ConfigurationHelper
    {
    
       
        public static ConnectorParameters GetConnectorParameters()
        {
            var dbc= DbContextFactory.Create();
            dbc.Database.Migrate();
            // Only the first row is read; any further rows are ignored.
            var entity = dbc.ConnectorParameters.FirstOrDefault();
            if (entity == null)
            {
                entity = new ConnectorParameters()
                {
                    ApiUrl= "https://api.connector.example/",
                    DownloadApiUrl= "https://download.connector.example/"
                };

                dbc.ConnectorParameters.Add(entity);
                dbc.SaveChanges();
            }

            return entity;
           
        }

    }
   
}
