/*
 * Keeps a single shared list of typed variables and writes it out as C# source for a static class
 * named ConfCommon. Separately, it saves and loads the public fields of a ConfCommon type in the
 * same assembly as name = value lines in confcommon.conf, using reflection. AddVariable, Clear and
 * Generate form the code-generation path. Save and Load work on the compiled class's current field
 * values. Only bool, string, int and float map to C# type names and literals.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Reflection;

public class ConfigWriter
{
	class Variable
	{
		public Type type;
		public string name;
		public string value;

		/// <summary>
		/// The value is turned into a string here, so Generate later formats that string rather
		/// than the original object.
		/// </summary>
		public Variable(Type t, string n, object v)
		{
			type = t;
			name = n;
			value = v.ToString();
		}
	}

	ArrayList aVar = new ArrayList();

	private ConfigWriter()
	{
	}

	/// <summary>
	/// The header and footer wrap the generated fields in a public static class ConfCommon; in
	/// string.Format, a doubled brace yields one literal brace.
	/// </summary>
	static string filestart = string.Format("////////////////////////{0}//AUTO-GENERATED{0}////////////////////////{0}{0}using UnityEngine;{0}using System.Collections;{0}{0}public static class ConfCommon{0}{{{0}{0}", Environment.NewLine);
	static string fileend = string.Format("{0}}}{0}{0}", Environment.NewLine);

	public void AddVariable(Type type, string varname, object value)
	{
		Variable v = new Variable(type, varname, value);
		aVar.Add(v);
	}

	/// <summary>
	/// Only four TypeCodes map to C# keywords; any other gives an empty string, as GetValue does.
	/// </summary>
	string GetTypeName(TypeCode tcode)
	{
		switch (tcode)
		{
		case TypeCode.Boolean:
			return "bool";
		case TypeCode.String:
			return "string";
		case TypeCode.Int32:
			return "int";
		case TypeCode.Single:
			return "float";
		}

		return string.Empty;
	}

	/// <summary>
	/// Formats the stored text as a C# literal: "True" is lowercased to true, abc becomes "abc" in
	/// quotes, and 2.5 becomes 2.5f.
	/// </summary>
	string GetValue(TypeCode tcode, object value)
	{
		switch (tcode)
		{
		case TypeCode.Boolean:
			return value.ToString().ToLowerInvariant();
		case TypeCode.String:
			return "\"" + value.ToString() + "\"";
		case TypeCode.Int32:
			return value.ToString();
		case TypeCode.Single:
			return value.ToString() + "f";
		}

		return string.Empty;
	}

	public void Clear()
	{
		aVar.Clear();
	}

	/// <summary>
	/// Passing false for append makes the writer replace any existing file.
	/// </summary>
	public void Generate(string path)
	{
		StreamWriter sw = new StreamWriter(path, false, System.Text.Encoding.Default);
		if (sw == null)
			return;

		sw.Write(filestart);

		foreach (Variable v in aVar)
		{
		    // The type code comes from the stored Type, while the value is the string captured in
		    // AddVariable.
		    TypeCode tcode = Type.GetTypeCode(v.type);
			string str = string.Format("\tpublic static {0} {1} = {2};", GetTypeName(tcode), v.name, GetValue(tcode, v.value));
			sw.WriteLine(str);
		}

		sw.Write(fileend);

		sw.Close();
	}

	/// <summary>
	/// The only instance; the private constructor keeps aVar owned by this object.
	/// </summary>
	static readonly ConfigWriter s_instance = new ConfigWriter();

	public static ConfigWriter Instance
	{
		get
		{
			return s_instance;
		}
	}

	/// <summary>
	/// Reads confcommon.conf from the working directory. A line is applied only if splitting on '='
	/// gives exactly two parts, so a value containing '=' is ignored. Returns false only when the
	/// file is absent.
	/// </summary>
	public bool Load()
	{
		string path = "confcommon.conf";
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

	/// <summary>
	/// Writes each public field of ConfCommon as name = value, the format Load reads back.
	/// </summary>
	public void Save()
	{
		StreamWriter sw = new StreamWriter("confcommon.conf", false, System.Text.Encoding.Default);
		if (sw == null)
			return;

		Assembly a = typeof(ConfigWriter).Assembly;

		Type type = a.GetType("ConfCommon");
		FieldInfo[] fi = type.GetFields();
		foreach (FieldInfo info in fi)
		{
			string name = info.Name;
			object value = info.GetValue(null);

			sw.WriteLine(name + " = " + value.ToString());
		}

		sw.Close();
	}

	/// <summary>
	/// Looks the field up by its exact public name; unknown names, or a missing ConfCommon type,
	/// are ignored. Convert.ChangeType parses the text into the field's type, so "3" becomes 3 for
	/// an int field.
	/// </summary>
	void SetValue(string name, string value)
	{
		Assembly a = typeof(ConfigWriter).Assembly;

		Type type = a.GetType("ConfCommon");
		FieldInfo fi = type != null ? type.GetField(name) : null;
		if (fi != null)
		{
			fi.SetValue(null, System.Convert.ChangeType(value, fi.FieldType));
		}
	}
}
