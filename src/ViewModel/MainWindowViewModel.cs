/*
 * Backs the main window. ConnectToPostgres opens the local postgres database with the entered port
 * and password as user postgres, lists the detected Toolbox packages, and sets PostgreSQLConnected
 * only when some are found. The delete command drops the databases of each checked package, ending
 * other sessions on each one first, and then removes the package from the list. Errors are shown
 * in message boxes rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NPoco;
using Npgsql;
using Prism.Commands;
using Prism.Mvvm;
using ToolboxDatabaseManagement.Tools;

namespace ToolboxDatabaseManagement.ViewModel
{
    public class MainWindowViewModel : BindableBase
    {
        public const string TerminateSelect = @"SELECT pg_terminate_backend(pg_stat_activity.pid) FROM pg_stat_activity WHERE pg_stat_activity.datname = @0 AND pid<> pg_backend_pid();";
        public const string DropDatabaseSQL = @"drop database  ""{0}"";";

        /// <summary>
        /// These are read each time a connection string is built, so edits take effect on the next
        /// connect or delete.
        /// </summary>
        public string PostgreSQLPassword { get; set; }
        public string PostgreSQLPort { get; set; }

        public void DeleteDatabase(DatabasePackage package)
        {
            using (var db = new Database(
                String.Format(DatabaseDetector.ConnectionString, PostgreSQLPort, PostgreSQLPassword, "postgres"), DatabaseType.PostgreSQL, NpgsqlFactory.Instance)
            )
            {
                db.OpenSharedConnection();
                foreach (string dbName in package.AssociatedPostgresDBs)
                {
                    // Skips the maintenance database that this connection is itself using.
                    if (dbName == "postgres") continue;

                    try
                    {
                        // Ends every other session on the target database, because PostgreSQL
                        // refuses to drop a database that has open connections;
                        // pid<>pg_backend_pid() keeps this session alive.
                        db.Execute(TerminateSelect, dbName);
                        // Identifiers cannot be bound as parameters, so the name is written into a
                        // quoted identifier with any embedded quotes doubled: a"b becomes "a""b".
                        db.Execute(String.Format(DropDatabaseSQL, dbName.Replace("\"", "\"\"")));
                    }
                    catch (Exception e)
                    {
                        // Failures are reported one database at a time, so one failed drop does
                        // not stop the rest of the package.
                        MessageBox.Show(e.Message);
                    }
                }
            }
        }

        private bool _postgreSQLConnected = false;
        public bool PostgreSQLConnected
        {
            get { return _postgreSQLConnected; }
            set
            {
                _postgreSQLConnected = value;
                // Raises the change notification so that bound elements update.
                OnPropertyChanged("PostgreSQLConnected");
            }
        }

        public void ConnectToPostgres()
        {
            try
            {
                // Cleared first so that connecting again does not duplicate entries.
                InstalledDatabasePackages.Clear();
                using (var db = new Database(
                    String.Format(DatabaseDetector.ConnectionString,
                        PostgreSQLPort, PostgreSQLPassword, "postgres"), DatabaseType.PostgreSQL, NpgsqlFactory.Instance)
                )
                {
                    db.OpenSharedConnection();
                    var detector = new DatabaseDetector(db);
                    foreach (var database in detector.InstalledDatabases())
                    {
                        InstalledDatabasePackages.Add(database);
                    }

                    if (!InstalledDatabasePackages.Any())
                    {
                        MessageBox.Show("There does not seem to be any Toolbox databases installed.");
                        PostgreSQLConnected = false;
                        return;
                    }
                    PostgreSQLConnected = true; //mode on to database selection 
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public ICommand ConnectToPostgresCommand => new DelegateCommand(ConnectToPostgres);

        public ICommand DeleteDatabases
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The dialog defaults to No, and any answer other than Yes aborts.
                    if (MessageBox.Show("Database deletion is not reversible. Are you sure you want to proceed?",
                        "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning,
                        MessageBoxResult.No) != MessageBoxResult.Yes)
                        return;

                    // ToArray takes a snapshot, because the loop below removes items from the
                    // collection being filtered.
                    var databasesToDelete = InstalledDatabasePackages.Where(x => x.IsChecked).ToArray();
                    if (!databasesToDelete.Any())
                    {
                        MessageBox.Show("Please select database(s) to be deleted.");
                        return;
                    }

                    foreach (var package in databasesToDelete)
                    {
                        try
                        {
                            DeleteDatabase(package);
                            // DeleteDatabase catches per-database errors itself, so the package is
                            // removed even if some drops failed; only a connection failure reaches
                            // the catch below and keeps the package listed.
                            InstalledDatabasePackages.Remove(package);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                        }
                    }
                });
            }
        }

        public ObservableCollection<DatabasePackage> InstalledDatabasePackages { get; set; }

        public MainWindowViewModel()
        {
            InstalledDatabasePackages = new ObservableCollection<DatabasePackage>();
        }
    }
}
