// STAND-IN for ExcelDataReader.DataSet, which the package registry here does not serve: AsDataSet() over the
// served ExcelDataReader, one DataTable a sheet, a column a field, a row a record.
using System;
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            var set = new DataSet();
            do
            {
                var table = new DataTable(reader.Name);
                while (reader.Read())
                {
                    while (table.Columns.Count < reader.FieldCount) table.Columns.Add(null, typeof(object));
                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++) row[i] = reader.GetValue(i) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
                set.Tables.Add(table);
            } while (reader.NextResult());
            return set;
        }
    }
}
