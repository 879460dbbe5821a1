/*
 * Finds which Toolbox packages have databases on a PostgreSQL server, using an NPoco Database that
 * the caller supplies and has already opened. A fixed list of packages is checked against
 * pg_database, and only packages with at least one existing database are returned.
 */
using System.Collections.Generic;
using System.Linq;
using NPoco;
using ToolboxDatabaseManagement.ViewModel;

namespace ToolboxDatabaseManagement.Tools
{
    public class DatabaseDetector
    {
        /// <summary>
        /// Format placeholders are {0} for the port, {1} for the password and {2} for the user; the
        /// host and the initial database are fixed.
        /// </summary>
        public const string ConnectionString = "PORT={0};TIMEOUT=30;POOLING=True;MINPOOLSIZE=0;MAXPOOLSIZE=40;COMMANDTIMEOUT=0;PASSWORD={1};USER Id={2};DATABASE=postgres;HOST=localhost";
        private const string DBExistsSQL = @"SELECT 1 from pg_database WHERE datname=@0";
        
        private readonly Database _postgresServiceDB;

        public List<DatabasePackage> InstalledDatabases()
        {
            var packages = new List<DatabasePackage>();

            packages.Add(new DatabasePackage("Toolbox 4", new List<string>(){
                "toolboxv4v13",
                "ITIS",
                "EpiReports"
            }));
            packages.Add(new DatabasePackage("Toolbox 4.1", new List<string>(){
                "toolboxv18",
                "ITIS41",
                "EpiReports41"
            }));
            packages.Add(new DatabasePackage("Toolbox 4.2", new List<string>() {
                "toolboxv19",
                "ITIS42",
                "EpiReports42"
            }));
            packages.Add(new DatabasePackage("Toolbox 4.3", new List<string>() {
                "toolboxv20",
                "ITIS43",
                "EpiReports43"
            }));

            // A package is kept if any one of its databases exists, so a server with only ITIS42
            // still lists Toolbox 4.2.
            return packages.Where(dp => dp.AssociatedPostgresDBs.Any(DatabaseExists)).ToList();
        }

        public bool DatabaseExists(string databaseName)
        {
            // The query yields 1 only for a matching row, so the result is true only when the name
            // appears in pg_database.
            return _postgresServiceDB.ExecuteScalar<int>(DBExistsSQL, databaseName) == 1;
        }

        public DatabaseDetector(Database db)
        {
            _postgresServiceDB = db;
        }
    }
}
