using System.Collections.Generic;

/// <summary>
/// One data row of a CSVObject, its cells read by column name.
/// </summary>
public class CSVRow
{
	Dictionary<string, int> _columns;
	string[] _cells;

	public CSVRow(Dictionary<string, int> columns, string[] cells)
	{
		_columns = columns;
		_cells = cells;
	}

	/// <summary>
	/// The cell of the named column; a column the header does not hold throws KeyNotFoundException.
	/// </summary>
	public string this[string column]
	{
		get { return _cells[_columns[column]]; }
	}

	/// <summary>
	/// Whether the header holds the column, filled or not.
	/// </summary>
	public bool ContainsKey(string column)
	{
		return _columns.ContainsKey(column);
	}
}
