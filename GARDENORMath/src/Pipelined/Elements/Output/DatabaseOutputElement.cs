/*
 * Packs a database name, table name, column name and text payload into an SQLExportDescriptor, and
 * gives each instance its own binding name when it is built.
 */
using System;

namespace GARDENOR.Math.Pipelined.Elements.Output
{
    public class DatabaseOutputElement : Element
    {       
        public DatabaseOutputElement()
        {
            // Removing the separators leaves the new GUID's 32 hex digits, so the binding name
            // differs for every instance.
            Output.Binding = Guid.NewGuid().ToString().Replace("{", string.Empty).Replace("}", string.Empty).Replace("-", string.Empty);
        }

        internal SQLExportDescriptor Operation(string databaseName, string tableName, string columnName, string toExport)
        {
            return new SQLExportDescriptor(databaseName, tableName, columnName, toExport);
        }
    }
}
