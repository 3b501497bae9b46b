// Part of the plain stand-in for the Unity engine, not Unity itself.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Kept in PlayerPrefs.txt inside Engine.SaveFolder, written at once on every change.
	// One entry a line: type letter (i, s), tab, key, tab, value; key and value escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> entries;
		static string loadedFolder;

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			if (Entries.TryGetValue(key, out v) && v is int)
				return (int)v;
			return defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			if (Entries.TryGetValue(key, out v) && v is string)
				return (string)v;
			return defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Entries[key] = value;
			Write();
		}

		public static void SetString(string key, string value)
		{
			Entries[key] = value ?? "";
			Write();
		}

		public static bool HasKey(string key)
		{
			return Entries.ContainsKey(key);
		}

		// Every change is written already.
		public static void Save()
		{
		}

		static string FilePath(string folder)
		{
			return Path.Combine(folder, "PlayerPrefs.txt");
		}

		// Loads on first use and again whenever Engine.SaveFolder has changed.
		static Dictionary<string, object> Entries
		{
			get
			{
				string folder = Engine.SaveFolder;
				if (entries == null || folder != loadedFolder)
				{
					entries = new Dictionary<string, object>();
					loadedFolder = folder;
					string path = FilePath(folder);
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3 || parts[0].Length != 1)
								continue;
							string key = Unescape(parts[1]);
							string value = Unescape(parts[2]);
							switch (parts[0][0])
							{
								case 'i':
									int i;
									if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
										entries[key] = i;
									break;
								case 's':
									entries[key] = value;
									break;
							}
						}
					}
				}
				return entries;
			}
		}

		static void Write()
		{
			Dictionary<string, object> data = Entries;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> e in data)
			{
				char type;
				string value;
				if (e.Value is int)
				{
					type = 'i';
					value = ((int)e.Value).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					type = 's';
					value = (string)e.Value;
				}
				sb.Append(type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(loadedFolder);
			// Unity keeps prefs in a platform store, such as the registry on Windows, and writes
			// them on Save or on quit. This stub rewrites its whole text file on every set.
			File.WriteAllText(FilePath(loadedFolder), sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\t': sb.Append("\\t"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					i++;
					switch (s[i])
					{
						case 't': sb.Append('\t'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						default: sb.Append(s[i]); break;
					}
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
