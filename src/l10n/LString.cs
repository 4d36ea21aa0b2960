using System;
using System.Collections.Generic;
using UnityEngine;

namespace l10n
{
	/// <summary>
	/// A localized string: a key into the strings resource (lines of KEY=text). An unknown key
	/// translates to itself.
	/// </summary>
	[Serializable]
	public class LString
	{
		private static Dictionary<string, string> strings;

		[SerializeField]
		private string key;

		public string Key
		{
			get
			{
				return key;
			}
		}

		public string Translate()
		{
			return Translate (key);
		}

		public static string Translate(string key)
		{
			if (strings == null) {
				strings = new Dictionary<string, string> ();
				foreach (string line in Resources.Load<TextAsset> ("strings").text.Split ('\n')) {
					int separator = line.IndexOf ('=');
					if (separator > 0) {
						strings[line.Substring (0, separator).Trim ()] = line.Substring (separator + 1).Trim ();
					}
				}
			}

			string value;
			return strings.TryGetValue (key, out value) ? value : key;
		}
	}
}
