using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using StaticData;

/// <summary>
/// The game's static data, loaded on first use from staticdata.txt, which is built into the game.
/// </summary>
public static class StaticDb
{
    private static Data m_data;

    public static Data Instance
    {
        get
        {
            if (m_data == null)
            {
                using (Stream s = typeof(StaticDb).Assembly.GetManifestResourceStream("staticdata.txt"))
                {
                    m_data = Load(new StreamReader(s));
                }
            }
            return m_data;
        }
    }

    /// <summary>
    /// A "[table]" line starts a table, the next line names its columns, and each line after it is
    /// one row, keyed by its id column; values are separated by ';'. Lines starting with '#' are
    /// comments. Columns the record class has no field for are left out.
    /// </summary>
    private static Data Load(TextReader reader)
    {
        Data data = new Data();
        IDictionary table = null;
        Type rowType = null;
        string[] columns = null;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (line.StartsWith("["))
            {
                FieldInfo f = typeof(Data).GetField(line.Trim('[', ']'));
                table = (IDictionary)f.GetValue(data);
                rowType = f.FieldType.GetGenericArguments()[1];
                columns = null;
                continue;
            }
            string[] values = line.Split(';');
            if (columns == null)
            {
                columns = values;
                continue;
            }
            object row = Activator.CreateInstance(rowType);
            for (int i = 0; i < columns.Length; i++)
            {
                FieldInfo f = rowType.GetField(columns[i]);
                if (f != null)
                {
                    Type valueType = f.FieldType.GetGenericArguments()[0];
                    f.SetValue(row, Activator.CreateInstance(f.FieldType, Convert.ChangeType(values[i], valueType, CultureInfo.InvariantCulture)));
                }
            }
            table.Add(long.Parse(values[Array.IndexOf(columns, "id")]), row);
        }
        return data;
    }
}
