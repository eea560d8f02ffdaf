/*
 * Indexes bot data by name. On Start it prefers a disk-cached copy of the bot table over the
 * inspector one, then flattens every sheet into one dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuBotDataDatabase : MonoBehaviour
{
	public BotImporter botData;
	Dictionary<string, BotImporter.BotDataElement> botDictionary = new Dictionary<string, BotImporter.BotDataElement>();

	/// <summary>
	/// Returns null for an unknown name, and for every name before Start has filled the dictionary.
	/// </summary>
	public BotImporter.BotDataElement getBot(string name)
	{
		if(botDictionary.ContainsKey(name))
			return botDictionary[name];

		return null;
	}

	void Start()
	{
		botDictionary.Clear();
		botData = OBRIFEN.BaseGameData.TryLoadLocalCache<BotImporter>(botData);
		if(botData != null)
		{
			for (int i = 0; i < botData.sheets.Count; i++) 
			{
				for (int j = 0; j < botData.sheets[i].list.Count; j++) 
				{
					BotImporter.BotDataElement bot = botData.sheets[i].list[j];
					// Dictionary.Add throws on a repeated Bot_Name, which ends the indexing at
					// that row.
					botDictionary.Add(bot.Bot_Name, bot);
				}
			}
		}
	}

	void Update()
	{
	}
}
