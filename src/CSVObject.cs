using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A table of one game data sheet: a header row naming the columns and the data rows, in sheet order.
/// GameDB.LoadCSVObject builds one from a ParsedGameDB; the loaders walk it with foreach.
/// </summary>
public class CSVObject : IEnumerable<CSVRow>
{
	string[] _header = new string[0];
	List<CSVRow> _rows = new List<CSVRow>();

	/// <summary>
	/// The number of data rows, the header not counted.
	/// </summary>
	public int RowNum
	{
		get { return _rows.Count; }
	}

	/// <summary>
	/// The number of header columns.
	/// </summary>
	public int ColNum
	{
		get { return _header.Length; }
	}

	/// <summary>
	/// Fills the table from the header and the cells, given as values[column, row]. Rows above headerRow
	/// are skipped. Null values means a sheet with no rows. A cell missing from a short row reads as null.
	/// </summary>
	public void LoadCSV(string[] header, string[,] values, int headerRow)
	{
		_header = header ?? new string[0];
		_rows.Clear();

		Dictionary<string, int> columns = new Dictionary<string, int>();
		for (int col = 0; col < _header.Length; ++col)
		{
			columns[_header[col]] = col;
		}

		if (values == null)
		{
			return;
		}

		int colCount = values.GetLength(0);
		for (int row = headerRow; row < values.GetLength(1); ++row)
		{
			string[] cells = new string[_header.Length];
			for (int col = 0; col < cells.Length && col < colCount; ++col)
			{
				cells[col] = values[col, row];
			}
			_rows.Add(new CSVRow(columns, cells));
		}
	}

	public IEnumerator<CSVRow> GetEnumerator()
	{
		return _rows.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
