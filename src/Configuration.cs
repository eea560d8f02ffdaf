/*
 * Holds named settings as strings in a dictionary. Typed setters convert values to text, and typed
 * getters parse it back. Settings are read from and written to a text file as name = value lines.
 * Getters return false and leave the ref argument untouched when the name is absent; a present
 * value that fails to parse makes int.Parse, float.Parse or bool.Parse throw.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Configuration
{
	Dictionary<string, string> Variables = new Dictionary<string, string>();

	public void SetValue(string name, string value)
	{
		// Indexer assignment overwrites an existing name instead of throwing as Add would.
		Variables[name] = value;
	}

	public void SetValue(string name, int value)
	{
		Variables[name] = value.ToString();
	}

	public void SetValue(string name, float value)
	{
		Variables[name] = value.ToString();
	}

	public void SetValue(string name, bool value)
	{
		// bool.ToString gives True or False, which bool.Parse accepts on the way back.
		Variables[name] = value.ToString();
	}

	public bool GetValue(string name, ref string value)
	{
		bool contains = Variables.ContainsKey(name);
		if (contains)
		{
			value = Variables[name];
		}
		return contains;
	}

	public bool GetValue(string name, ref int value)
	{
		string v = string.Empty;
		if (GetValue(name, ref v))
		{
			value = int.Parse(v);
			return true;
		}

		return false;
	}

	public bool GetValue(string name, ref float value)
	{
		string v = string.Empty;
		if (GetValue(name, ref v))
		{
			value = float.Parse(v);
			return true;
		}

		return false;
	}

	public bool GetValue(string name, ref bool value)
	{
		string v = string.Empty;
		if (GetValue(name, ref v))
		{
			value = bool.Parse(v);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Lines with no '=' or with more than one are skipped, and a later line with the same name
	/// replaces an earlier one. Returns false only if the file does not exist.
	/// </summary>
	public bool LoadFromTextFile(string path)
	{
		if (!File.Exists(path))
			return false;

		StreamReader sr = new StreamReader(path, System.Text.Encoding.Default);
		if (sr == null)
			return false;

		string str = sr.ReadLine();
		while (str != null)
		{
			string[] words = str.Split(new char[] { '=' });
			if (words.Length == 2)
			{
				SetValue(words[0].Trim(), words[1].Trim());
			}

			str = sr.ReadLine();
		}

		sr.Close();

		return true;
	}

	public void SavetoTextFile(string path)
	{
		StreamWriter sw = new StreamWriter(path, false, System.Text.Encoding.Default);
		if (sw == null)
			return;

		// Lines come out in dictionary enumeration order; keys are not sorted.
		foreach (KeyValuePair<string, string> kvp in Variables)
		{
			string str = string.Format("{0} = {1}", kvp.Key, kvp.Value);
			sw.WriteLine(str);
		}

		sw.Close();
	}
}
