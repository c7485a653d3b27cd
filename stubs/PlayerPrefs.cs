// Stand-in for PreviewLabs.PlayerPrefs (outside code that no registry serves): the values live in
// memory, are read on first use from playerprefs.txt in the working folder, one key=value a line,
// and are written back there by Flush.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		public const string FileName = "playerprefs.txt";
		static Dictionary<string, string> s_values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, string>();
					if (File.Exists(FileName))
					{
						foreach (string line in File.ReadAllLines(FileName).Where(l => l.Contains('=')))
							s_values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
					}
				}
				return s_values;
			}
		}

		/// <summary>
		/// A missing key gives false.
		/// </summary>
		public static bool GetBool(string key)
		{
			bool value;
			return bool.TryParse(Values.GetValueOrDefault(key), out value) && value;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return int.TryParse(Values.GetValueOrDefault(key), out value) ? value : defaultValue;
		}

		public static void SetBool(string key, bool value) { Values[key] = value.ToString(); }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static void Flush() { File.WriteAllLines(FileName, Values.Select(v => v.Key + "=" + v.Value)); }
	}
}
