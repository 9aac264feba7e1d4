// Stand-in for PreviewLabs.PlayerPrefs (outside code): ints kept in memory and written by Flush to
// a file in the folder that PLAYERPREFS_DIR names (./prefs when unset), read back at the next start.
using System;
using System.Collections.Generic;
using System.IO;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_values;

		static string FilePath
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
				return Path.Combine(string.IsNullOrEmpty(folder) ? "prefs" : folder, "playerprefs.txt");
			}
		}

		static Dictionary<string, int> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int eq = line.LastIndexOf('=');
							s_values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
						}
					}
				}
				return s_values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void Flush()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values)
				lines.Add(pair.Key + "=" + pair.Value);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, lines);
		}
	}
}
