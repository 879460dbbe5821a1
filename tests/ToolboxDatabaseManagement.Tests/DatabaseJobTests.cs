/*
 * Runs database detection and the view model's delete statements against a live PostgreSQL server.
 * Each test creates scratch databases over an NPoco connection and drops them in a finally block,
 * so a failed assertion does not leave names behind to break the next CREATE DATABASE.
 */
using System;
using System.Linq;
using NPoco;
using Npgsql;
using ToolboxDatabaseManagement.Tools;
using ToolboxDatabaseManagement.ViewModel;
using Xunit;

namespace ToolboxDatabaseManagement.Tests
{
    // Both jobs run against the PostgreSQL server that .ci/run starts, one after the other in this class.
    public class DatabaseJobTests
    {
        private static string ConnectionString()
        {
            // Fills the detector's connection template with PGPORT, PGPASSWORD and "postgres", in
            // that order. An unset variable formats as an empty slot.
            return String.Format(DatabaseDetector.ConnectionString,
                Environment.GetEnvironmentVariable("PGPORT"), Environment.GetEnvironmentVariable("PGPASSWORD"), "postgres");
        }

        private static Database Connect()
        {
            return new Database(ConnectionString(), DatabaseType.PostgreSQL, NpgsqlFactory.Instance);
        }

        [Fact]
        public void InstalledDatabasesListsThePackagesThatHaveADatabase()
        {
            using (var db = Connect())
            {
                db.Execute(@"CREATE DATABASE ""ITIS41""");
                db.Execute(@"CREATE DATABASE ""toolboxv20""");
                try
                {
                    var packages = new DatabaseDetector(db).InstalledDatabases();

                    // The check compares the exact sequence, so the titles must come back in this
                    // order, and no other package database the detector recognises may exist on
                    // the server.
                    Assert.Equal(new[] { "Toolbox 4.1", "Toolbox 4.3" }, packages.Select(p => p.Title));
                }
                finally
                {
                    db.Execute(@"DROP DATABASE ""ITIS41""");
                    db.Execute(@"DROP DATABASE ""toolboxv20""");
                }
            }
        }

        [Fact]
        public void DeleteSqlEndsTheConnectionsToADatabaseAndDropsIt()
        {
            using (var db = Connect())
            {
                db.Execute(@"CREATE DATABASE ""EpiReports42""");
                try
                {
                    // Pooling is off so that this connection is a real open session on
                    // EpiReports42. PostgreSQL refuses to drop a database while another session is
                    // connected to it, so the terminate step must end this session before the drop
                    // can succeed.
                    var builder = new NpgsqlConnectionStringBuilder(ConnectionString()) { Database = "EpiReports42", Pooling = false };
                    using (var connection = new NpgsqlConnection(builder.ConnectionString))
                    {
                        connection.Open();

                        db.Execute(MainWindowViewModel.TerminateSelect, "EpiReports42");
                        db.Execute(String.Format(MainWindowViewModel.DropDatabaseSQL, "EpiReports42"));
                    }

                    Assert.False(new DatabaseDetector(db).DatabaseExists("EpiReports42"));
                }
                finally
                {
                    // IF EXISTS because the drop under test normally removed the database already.
                    // This only cleans up when that drop failed.
                    db.Execute(@"DROP DATABASE IF EXISTS ""EpiReports42""");
                }
            }
        }
    }
}
