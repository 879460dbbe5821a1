/*
 * Holds one Toolbox version's display title, the names of its PostgreSQL databases, and a
 * selection flag that starts unchecked and is read by the delete command.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace ToolboxDatabaseManagement.ViewModel
{
    public class DatabasePackage : BindableBase
    {
        public string Title { get; set; }
        public bool IsChecked { get; set; }
        public List<string> AssociatedPostgresDBs { get; set; }

        public DatabasePackage(string toolboxVersion, List<string> associatedPostgresDBs)
        {
            AssociatedPostgresDBs = associatedPostgresDBs;
            Title = toolboxVersion;
            IsChecked = false;
        }
    }
}
