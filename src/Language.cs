/*
 * Reads the lines of Data/Strings.txt beside the application into one shared key-to-text table
 * when the single instance is built, and GetString looks text up in it.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class Language
{
	public static readonly Language instance = new Language();

	private Dictionary<string, string> strings = new Dictionary<string, string>();

	private Language()
	{
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data/Strings.txt")))
		{
			// The split is at the first '=', so "a=b=c" gives key "a" and text "b=c". Lines with
			// no '=' or a leading '=' are skipped, and a later duplicate key overwrites an earlier
			// one.
			int i = line.IndexOf('=');
			if (i > 0)
				strings[line.Substring(0, i)] = line.Substring(i + 1);
		}
	}

	/// <summary>
	/// A key with no entry comes back as it is.
	/// </summary>
	public string GetString(string key)
	{
		string value;
		return strings.TryGetValue(key, out value) ? value : key;
	}
}
