/*
 * Gives data rows a reflection-based binary format covering their public instance fields. Each
 * field is stored by name with a type tag, so Load matches fields by name rather than by position.
 * Only string, bool, int, long, float and double fields are kept; fields of any other type are
 * written as an empty marker and skipped on load.
 */
using UnityEngine;
using System.IO;
using System.Reflection;

namespace OBRIFEN
{
	[System.Serializable]
	public class BaseGameDataElement
	{
		public const string sString = "String";
		public const string sBoolean = "Boolean";
		public const string sInt32 = "Int32";
		public const string sInt64 = "Int64";
		public const string sSingle = "Single";
		public const string sDouble = "Double";

		/// <summary>
		/// Returns the tag written before each value; null marks a type the format does not store.
		/// </summary>
		public static string GetTypeString(System.TypeCode tc)
		{
			switch(tc)
			{
			case System.TypeCode.String:
				return sString;
			case System.TypeCode.Boolean:
				return sBoolean;
			case System.TypeCode.Int32:
				return sInt32;
			case System.TypeCode.Int64:
				return sInt64;
			case System.TypeCode.Single:
				return sSingle;
			case System.TypeCode.Double:
				return sDouble;
			default:
				return null;
			}
		}

		/// <summary>
		/// Writes the field count, then for each field its name, type tag and value. For example,
		/// an int field Gold set to 5 becomes "Gold", "Int32", 5. An unsupported field writes only
		/// an empty string, but it still counts toward the total.
		/// </summary>
		public virtual void Save(BinaryWriter bw)
		{
			System.Type type = GetType();
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			bw.Write(fields.Length);
			for (int i = 0; i < fields.Length; i++) 
			{
				if(fields[i] == null)
				{
					continue;
				}
				System.TypeCode typeCode = System.Type.GetTypeCode(fields[i].FieldType);
				object value = fields[i].GetValue(this);
				string typeString = GetTypeString(typeCode);
				if(string.IsNullOrEmpty(typeString))
				{
					bw.Write(string.Empty);
				}else
				{
					bw.Write(fields[i].Name);
					bw.Write(typeString);
					switch(typeCode)
					{
					case System.TypeCode.String:
						// A null string is written as empty, since BinaryWriter cannot write null.
						bw.Write((string)value ?? string.Empty);
						break;
					case System.TypeCode.Boolean:
						bw.Write((bool)value);
						break;
					case System.TypeCode.Int32:
						bw.Write((int)value);
						break;
					case System.TypeCode.Int64:
						bw.Write((long)value);
						break;
					case System.TypeCode.Single:
						bw.Write((float)value);
						break;
					case System.TypeCode.Double:
						bw.Write((double)value);
						break;
					default:
						Debug.LogError("Unsuported data type!" + fields[i].Name + " " + typeString + " " + value.ToString());
						break;
					}
				}
			}
		}

		/// <summary>
		/// A stored name that no longer matches a public field is still read past, so its value is
		/// dropped. Fields that are absent from the data keep their current values.
		/// </summary>
		public virtual void Load(BinaryReader br)
		{
			System.Type type = GetType();
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			int count = br.ReadInt32();
			for (int i = 0; i < count; i++) 
			{
				string fieldName = br.ReadString();
				// An empty name is the marker for an unsupported field, and no tag or value
				// follows it.
				if(fieldName == string.Empty)
				{
					continue;
				}
				string typeString = br.ReadString();
				FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
				object value = null;
				switch(typeString)
				{
				case sString:
					value = br.ReadString();
					break;
				case sBoolean:
					value = br.ReadBoolean();
					break;
				case sInt32:
					value = br.ReadInt32();
					break;
				case sInt64:
					value = br.ReadInt64();
					break;
				case sSingle:
					value = br.ReadSingle();
					break;
				case sDouble:
					value = br.ReadDouble();
					break;
				}
				if(field != null)
				{
					field.SetValue(this, value);
				}
			}
		}
	}
}
