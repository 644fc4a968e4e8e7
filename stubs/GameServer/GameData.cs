// Stands in for the game's server: the game tables it shares with the client, read from the same
// asset the game loads (its parsedGameDBs: filename, header, rows[].values).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
	public class GameData
	{
		/// <summary>lower-case file name -> rows, each column name -> cell</summary>
		readonly Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();

		public GameData(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				Find(doc.RootElement);
			}
		}

		void Find(JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement c in e.EnumerateArray())
				{
					Find(c);
				}
			}
			if (e.ValueKind != JsonValueKind.Object)
			{
				return;
			}
			JsonElement file, header, rows;
			if (e.TryGetProperty("filename", out file) && e.TryGetProperty("header", out header) && e.TryGetProperty("rows", out rows))
			{
				List<Dictionary<string, string>> table = new List<Dictionary<string, string>>();
				foreach (JsonElement row in rows.EnumerateArray())
				{
					Dictionary<string, string> cells = new Dictionary<string, string>();
					int i = 0;
					foreach (JsonElement v in row.GetProperty("values").EnumerateArray())
					{
						if (i < header.GetArrayLength())
						{
							cells[header[i].GetString()] = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
						}
						i++;
					}
					table.Add(cells);
				}
				tables[file.GetString().ToLower()] = table;
				return;
			}
			foreach (JsonProperty p in e.EnumerateObject())
			{
				Find(p.Value);
			}
		}

		public List<Dictionary<string, string>> Table(string fileName)
		{
			List<Dictionary<string, string>> t;
			return tables.TryGetValue(fileName.ToLower(), out t) ? t : new List<Dictionary<string, string>>();
		}

		/// <summary>An int balance setting, 0 when the table has no such row (as the game reads it).</summary>
		public int Balance(string name)
		{
			foreach (Dictionary<string, string> row in Table("BalanceSetting.txt"))
			{
				string v;
				if (row.TryGetValue("variable_name", out v) && v == name)
				{
					int n;
					return int.TryParse(row["value"], out n) ? n : 0;
				}
			}
			return 0;
		}

		/// <summary>The user level for cumulative exp, counted as the game's GetUserLevelByExp does.</summary>
		public int Level(int exp)
		{
			List<Dictionary<string, string>> t = Table("UserLevelTable.txt");
			for (int i = 0; i < t.Count; i++)
			{
				int need = int.Parse(t[i]["exp"]);
				if (exp < need || need == -1)
				{
					return i;
				}
			}
			return t.Count;
		}

		/// <summary>max_ap of the level that exp reaches.</summary>
		public int MaxAp(int exp)
		{
			List<Dictionary<string, string>> t = Table("UserLevelTable.txt");
			int ap;
			return Level(exp) > 0 && int.TryParse(t[Level(exp) - 1]["max_ap"], out ap) ? ap : 0;
		}
	}
}
