using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Table of the game's achievement IDs (e.g. "Achieve_Socialite") and the IDs the platform's
/// achievement service knows them by.
/// </summary>
public class AchievementsImporter : ScriptableObject
{
	[System.Serializable]
	public class AchievementElement
	{
		public string Game_ID;
		public string Native_ID;
	}

	public List<AchievementElement> list = new List<AchievementElement>();

	/// <summary>
	/// The platform ID for a game ID, or an empty string when the table has no row for it.
	/// </summary>
	public string GetNativeAchievementID(string gameid)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Game_ID == gameid)
			{
				return list[i].Native_ID;
			}
		}

		return string.Empty;
	}
}
