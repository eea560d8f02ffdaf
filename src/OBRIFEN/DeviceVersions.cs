using Newtonsoft.Json;
using System.Collections.Generic;

namespace OBRIFEN {
	/// <summary>
	/// How many times each device has saved the profile. Comparing the local and cloud counts tells
	/// which copy is newer (see TELRONEXPlayerProfilerManager.OnDownloadCloudProfile).
	/// </summary>
	[System.Serializable]
	public class DeviceVersions {
		[System.Serializable]
		public class DeviceVersionInfo {
			[JsonProperty]
			public string deviceID;
			[JsonProperty]
			public long version;

			/// <summary>
			/// Two records of the same save; two missing records are not the same.
			/// </summary>
			public static bool isSame(DeviceVersionInfo a, DeviceVersionInfo b) {
				return a != null && b != null && a.deviceID == b.deviceID && a.version == b.version;
			}

			/// <summary>
			/// True when the local copy has saves of this device that the cloud lacks, and the
			/// cloud has no save of another device that the local copy lacks.
			/// </summary>
			public static bool isAhead(List<DeviceVersionInfo> local, List<DeviceVersionInfo> cloud, string deviceID) {
				DeviceVersionInfo mine = Find(local, deviceID);
				DeviceVersionInfo theirs = Find(cloud, deviceID);
				if (mine == null || (theirs != null && mine.version <= theirs.version)) {
					return false;
				}
				foreach (DeviceVersionInfo c in cloud) {
					DeviceVersionInfo l = Find(local, c.deviceID);
					if (c.deviceID != deviceID && (l == null || l.version < c.version)) {
						return false;
					}
				}
				return true;
			}

			static DeviceVersionInfo Find(List<DeviceVersionInfo> list, string deviceID) {
				return list.Find(d => d.deviceID == deviceID);
			}
		}

		[JsonProperty]
		public List<DeviceVersionInfo> devices = new List<DeviceVersionInfo>();

		public DeviceVersionInfo GetDeviceVersion(string deviceID) {
			return devices.Find(d => d.deviceID == deviceID);
		}

		/// <summary>
		/// One more save by this device.
		/// </summary>
		public void UpdateDeviceVersion(string deviceID) {
			DeviceVersionInfo info = GetDeviceVersion(deviceID);
			if (info == null) {
				info = new DeviceVersionInfo();
				info.deviceID = deviceID;
				devices.Add(info);
			}
			info.version++;
		}
	}
}
