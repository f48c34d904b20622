/*
 * Holds the database, table, column and data strings for one export; they are set in the
 * constructor and read back through get-only properties.
 */
namespace GARDENOR.Math.Pipelined.Elements.Output
{
    internal class SQLExportDescriptor
    {
        private string databaseStore;
        private string tableStore;
        private string columnStore;
        private string dataStore;

        /// <summary>
        /// Stores the four strings exactly as given and checks none of them, so a null or empty
        /// value reaches readers unchanged.
        /// </summary>
        internal SQLExportDescriptor(string database, string table, string column, string data)
        {
            this.databaseStore = database;
            this.tableStore = table;
            this.columnStore = column;
            this.dataStore = data;
        }

        public string Database
        {
            get { return this.databaseStore; }
        }

        public string Table
        {
            get { return this.tableStore; }
        }

        public string Column
        {
            get { return this.columnStore; }
        }

        public string Data
        {
            get { return this.dataStore; }
        }
    }
}
