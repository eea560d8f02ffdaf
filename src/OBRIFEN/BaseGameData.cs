/*
 * A base for game data assets that persist themselves as binary files in a data folder under the
 * app's persistent path. Subclasses supply the file name and override Load and Save. LoadFromDisk
 * and DumpToDisk open the stream, call those overrides and log any exception. TryLoadLocalCache
 * returns a freshly loaded copy of an asset's type when its file reads. BaseSheet adds
 * count-prefixed list helpers for rows of BaseGameDataElement.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace OBRIFEN
{
	public class BaseGameData : ScriptableObject
	{
		public const string fileExtension = ".mlrd";

		/// <summary>
		/// Creates a new instance of the argument's runtime type and tries to load it from disk. If
		/// loading fails, the passed default is returned unchanged.
		/// </summary>
		public static T TryLoadLocalCache<T>(T defaultdata) where T : BaseGameData
		{
			T cachedData = ScriptableObject.CreateInstance(defaultdata.GetType()) as T;
			if(cachedData.LoadFromDisk() == true)
			{
				return cachedData;
			}
			return defaultdata;
		}

		/// <summary>
		/// Subclasses override this; the base version logs an error and falls back to a fixed name.
		/// </summary>
		public virtual string GetFileName()
		{
			Debug.LogError("Class doesnt have GetFileName set!");
			return "BaseGameData";
		}

		string GetPath()
		{
			return Application.persistentDataPath + "/data/";
		}

		string GetFullFileName()
		{
			// The result is the persistent data path, then "/data/", the file name and ".mlrd".
			return GetPath() + GetFileName() + fileExtension;
		}

		/// <summary>
		/// Returns false when the folder or file is missing or when Load throws. In the throwing
		/// case, fields that were already read stay set on this instance.
		/// </summary>
		public bool LoadFromDisk()
		{
			string fileName = GetFullFileName();
			if(Directory.Exists(GetPath()) == false)
			{
				return false;
			}
			if(File.Exists(fileName) == false)
			{
				return false;
			}
			Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
			if(stream != null)
			{
				try
				{
					BinaryReader br = new BinaryReader(stream);
					Load(br);
					stream.Close();
					return true;
				}
				catch(System.Exception ex)
				{
					Debug.LogException(ex);
					stream.Close();
				}
			}else
			{
				Debug.LogError("Read from disk fail! fn: " + fileName.ToString());
			}
			return false;
		}

		public void DumpToDisk()
		{
			string fileName = GetFullFileName();
			if(Directory.Exists(GetPath()) == false)
			{
				Directory.CreateDirectory(GetPath());
			}
			Stream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			Debug.Log("Saving data: " + fileName.ToString());
			if(stream != null)
			{
				try
				{
					BinaryWriter bw = new BinaryWriter(stream);
					Save(bw);
					stream.Close();
				}
				catch(System.Exception ex)
				{
					Debug.LogException(ex);
					stream.Close();
				}
			}else
			{
				Debug.LogError("Dump to disk fail! fn: " + fileName.ToString());
			}
		}

		public virtual void Load(BinaryReader br)
		{
		}

		public virtual void Save(BinaryWriter bw)
		{
		}

		public class BaseSheet
		{
			/// <summary>
			/// Clears the list first, then reads an Int32 count and that many elements. This
			/// mirrors SaveList's layout exactly.
			/// </summary>
			public static void LoadList<T>(BinaryReader br, List<T> list) where T : BaseGameDataElement, new()
			{
				list.Clear();
				int count = br.ReadInt32();
				for (int i = 0; i < count; i++) 
				{
					T element = new T();
					element.Load(br);
					list.Add(element);
				}
			}

			public static void SaveList<T>(BinaryWriter bw, List<T> list) where T : BaseGameDataElement
			{
				bw.Write(list.Count);
				for (int i = 0; i < list.Count; i++) 
				{
					list[i].Save(bw);
				}
			}

			public virtual void Save(BinaryWriter bw)
			{
			}

			public virtual void Load(BinaryReader br)
			{
			}
		}
	}
}
