using UnityEngine;
using Newtonsoft.Json;
using System.IO;

namespace OBRIFEN {
	/// <summary>
	/// Reads and writes profiles. The file is "MP", the format version, then the profile as JSON;
	/// the cloud copy is the JSON alone. A file of an older version is read as an OBRIFEN_Beta
	/// profile and taken over; any other version is refused, as is a cloud copy of another version.
	/// </summary>
	public static class PlayerProfilerManager {
		private static string magic = "MP";
		public static string profileFolder = "/profile/";

		public static string GetPath(string name) {
			return Application.persistentDataPath + profileFolder + name;
		}

		public static string Serialize(PlayerProfile pp) {
			return JsonConvert.SerializeObject(pp);
		}

		/// <summary>
		/// Returns null for a copy of another version.
		/// </summary>
		public static PlayerProfile Deserialize(string data) {
			PlayerProfile pp = JsonConvert.DeserializeObject<PlayerProfile>(data);
			if (pp == null || pp.profileVersion != PlayerProfile.version) {
				return null;
			}
			pp.loaded = true;
			return pp;
		}

		public static void Save(PlayerProfile pp) {
			string path = GetPath(pp.fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (BinaryWriter bw = new BinaryWriter(File.Open(path, FileMode.Create))) {
				bw.Write(magic);
				bw.Write(PlayerProfile.version);
				bw.Write(Serialize(pp));
			}
		}

		/// <summary>
		/// Returns null when there is no profile or it cannot be read.
		/// </summary>
		public static PlayerProfile Load(string name) {
			string path = GetPath(name);
			if (!File.Exists(path)) {
				return null;
			}
			try {
				using (BinaryReader br = new BinaryReader(File.OpenRead(path))) {
					if (br.ReadString() == magic && br.ReadInt32() == PlayerProfile.version) {
						PlayerProfile pp = Deserialize(br.ReadString());
						if (pp != null) {
							pp.fileName = name;
						}
						return pp;
					}
				}
			}
			catch (System.Exception e) {
				Debug.LogError("Error reading profile");
				Debug.LogException(e);
				return null;
			}
			return LoadOldProfile(name);
		}

		static PlayerProfile LoadOldProfile(string name) {
			OBRIFEN_Beta.PlayerProfile old = new OBRIFEN_Beta.PlayerProfile(name);
			if (!old.Load()) {
				return null;
			}
			PlayerProfile pp = new PlayerProfile(name);
			pp.Reset();
			pp.ApplyOldProfile(old);
			pp.loaded = true;
			Save(pp);
			return pp;
		}
	}
}
