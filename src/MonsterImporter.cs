/*
 * Holds game data tables that can be written to and read from binary streams: bots, color and
 * decal customizations, game settings, costumes, level-up rewards, stunts and tracks. Each
 * importer derives from BaseGameData, reports a fixed file name and keeps a list of sheets. Save
 * writes the sheet count as an Int32 and then each sheet in turn. Load clears the list and reads
 * that same count-prefixed sequence back, so the two must stay in matching order. Each sheet
 * writes its base data, then its name, then its element list through the inherited SaveList and
 * LoadList helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using OBRIFEN;

#region BotImporter
/// <summary>
/// Container for bot sheets, persisted under the file name held in fileName.
/// </summary>
public class BotImporter : BaseGameData
{
	/// <summary>
	/// Sheets in stream order; Load replaces the contents and Save writes them in list order.
	/// </summary>
	public List<BotSheet> sheets = new List<BotSheet>();

	#region Constructor
	public BotImporter() {
	}
	#endregion Constructor
	
	/// <summary>
	/// A static field that is not readonly, so GetFileName returns whatever it holds at call time,
	/// and a reassignment changes the file name for every instance.
	/// </summary>
	public static string fileName = "BotData";
	public override string GetFileName()
	{
		return BotImporter.fileName;
	}

	/// <summary>
	/// Clears first, so loading twice does not append duplicates, then reads the Int32 count that
	/// Save wrote and loads that many sheets. A count of zero or below skips the loop and leaves an
	/// empty list. If the stream ends early, BinaryReader throws, and any sheets read before that
	/// stay in the list.
	/// </summary>
	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			BotImporter.BotSheet botSheet = new BotImporter.BotSheet();
			botSheet.Load(br);
			this.sheets.Add(botSheet);
		}
	}

	/// <summary>
	/// The count goes first so Load knows how many sheets follow. For example, two sheets give a
	/// 4-byte value of 2, then sheet 0, then sheet 1.
	/// </summary>
	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}
	
	/// <summary>
	/// One bot row. It declares no Save or Load of its own, so its serialization comes from
	/// BaseGameDataElement through the sheet's SaveList and LoadList calls.
	/// </summary>
	[System.Serializable]
	public class BotDataElement : BaseGameDataElement
	{
		public string Bot_Name;
		public string Vehicle_Prefab;
		public string Rider_Prefab;
		public string Rider_Material_Variation;
		public double Base_Speed;
		public double Base_Acc;
		public double Base_Boost;
		public double Start_Rating;
		public double Tier;
		public string Rider_Name;
		public string colorName;
		public string Bike_Decal;
		public string Icon;
		
		public BotDataElement()
		{
		}
		
		/// <summary>
		/// Copies the fields declared in this class one by one, so a field added to the class needs
		/// a matching line here or copies will drop it.
		/// </summary>
		public BotDataElement(BotImporter.BotDataElement bde)
		{
			this.Bot_Name = bde.Bot_Name;
			this.Vehicle_Prefab = bde.Vehicle_Prefab;
			this.Rider_Prefab = bde.Rider_Prefab;
			this.Rider_Material_Variation = bde.Rider_Material_Variation;
			this.Base_Speed = bde.Base_Speed;
			this.Base_Acc = bde.Base_Acc;
			this.Base_Boost = bde.Base_Boost;
			this.Start_Rating = bde.Start_Rating;
			this.Tier = bde.Tier;
			this.Rider_Name = bde.Rider_Name;
			this.colorName = bde.colorName;
			this.Bike_Decal = bde.Bike_Decal;
			this.Icon = bde.Icon;
		}
	}

	/// <summary>
	/// Named list of bot rows; the base sheet data, the name and the list are written in that
	/// order.
	/// </summary>
	[System.Serializable]
	public class BotSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<BotImporter.BotDataElement> list = new List<BotImporter.BotDataElement>();

		public BotSheet()
		{
		}

		/// <summary>
		/// Base data, then name, then elements; Load below must read in exactly this order, or
		/// every later value in the stream is misread.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			bw.Write(this.name);
			SaveList<BotImporter.BotDataElement>(bw, this.list);
		}

		/// <summary>
		/// Mirrors Save's order: base data, name, then the element list filled through LoadList.
		/// </summary>
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			this.name = br.ReadString();
			LoadList<BotImporter.BotDataElement>(br, this.list);
		}
	}
}
#endregion

#region ColorCustomizationImporter
/// <summary>
/// Same count-prefixed sheet layout as the bot importer, holding paintable colors and their prices.
/// </summary>
public class MonsterColorCustomizationImporter : BaseGameData
{
	public List<ColorSheet> sheets = new List<ColorSheet>();
	#region Constructor
	public MonsterColorCustomizationImporter()
	{
	}
	#endregion Constructor
	
	
	public static string fileName = "ColorCustomizationData";
	public override string GetFileName()
	{
		return MonsterColorCustomizationImporter.fileName;
	}

	/// <summary>
	/// Clears, reads the Int32 sheet count, then loads that many ColorSheet entries in stream
	/// order.
	/// </summary>
	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MonsterColorCustomizationImporter.ColorSheet ds = new MonsterColorCustomizationImporter.ColorSheet();
			ds.Load(br);
			this.sheets.Add(ds);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}

	[System.Serializable]
	public class ColorSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<ColorElement> list = new List<ColorElement>();
		
		public ColorSheet()
		{
		}
		
		/// <summary>
		/// Writes the base sheet data, then the name, then the color elements, in the order Load
		/// reads them.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			
			SaveList<MonsterColorCustomizationImporter.ColorElement>(bw, this.list);
		}
		
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			
			LoadList<MonsterColorCustomizationImporter.ColorElement>(br, this.list);
		}
	}
	
	/// <summary>
	/// The only element type here that writes its own fields explicitly rather than leaving it to
	/// the base element.
	/// </summary>
	[System.Serializable]
	public class ColorElement : BaseGameDataElement
	{
		public string Name = System.String.Empty;
		/// <summary>
		/// Stays black until Load replaces it.
		/// </summary>
		public Color Paint = Color.black;
		public int Style_bonus = 0;
		public int Gold_cost = 0;
		public int Gems_cost = 0;
		
		/// <summary>
		/// Field order is Name, then Paint through the PlayerProfile color writer, then
		/// Style_bonus, Gold_cost and Gems_cost as Int32s. Load reads the same sequence, so
		/// reordering or adding a field in one method but not the other corrupts every following
		/// element.
		/// </summary>
		public override void Save(BinaryWriter bw)
        {
            bw.Write(this.Name);
			
			OBRIFEN_Beta.PlayerProfile.WriteColor(bw, this.Paint);
			
            bw.Write(this.Style_bonus);
            bw.Write(this.Gold_cost);
			bw.Write(this.Gems_cost);
        }
 
        /// <summary>
        /// Reads the same field sequence that Save writes; the color comes back through the
        /// matching PlayerProfile reader.
        /// </summary>
        public override void Load(BinaryReader br)
        {
            this.Name = br.ReadString();
			
			this.Paint = OBRIFEN_Beta.PlayerProfile.ReadColor(br);
			
			this.Style_bonus = br.ReadInt32();
			this.Gold_cost = br.ReadInt32();
			this.Gems_cost = br.ReadInt32();
		}
	}
}
#endregion

#region DecalCustomizationImporter
/// <summary>
/// Decal tables use the same sheet count, then sheets layout under their own file name.
/// </summary>
public class MonsterDecalCustomizationImporter : BaseGameData
{
	public List<DecalSheet> sheets = new List<DecalSheet>();
	#region Constructor
	public MonsterDecalCustomizationImporter()
	{
	}
	#endregion Constructor
	
	
	public static string fileName = "DecalCustomizationData";
	public override string GetFileName()
	{
		return MonsterDecalCustomizationImporter.fileName;
	}

	/// <summary>
	/// Clears, reads the Int32 sheet count, then loads that many DecalSheet entries in stream
	/// order.
	/// </summary>
	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MonsterDecalCustomizationImporter.DecalSheet ds = new MonsterDecalCustomizationImporter.DecalSheet();
			ds.Load(br);
			this.sheets.Add(ds);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}

	[System.Serializable]
	public class DecalSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<DecalElement> list = new List<DecalElement>();
		
		public DecalSheet()
		{
		}
		
		/// <summary>
		/// Writes the base data, then the name, then the decal elements; Load reads them in the
		/// same order.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			
			SaveList<MonsterDecalCustomizationImporter.DecalElement>(bw, this.list);
		}
		
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			
			LoadList<MonsterDecalCustomizationImporter.DecalElement>(br, this.list);
		}
	}
	
	/// <summary>
	/// Decal row with display text, texture path and prices. It declares no Save or Load, so it
	/// depends on BaseGameDataElement's serialization.
	/// </summary>
	[System.Serializable]
	public class DecalElement : BaseGameDataElement
	{
		public string Decal_name;
		public string UI_Name;
		public string UI_Description;
		public string Texture_path;
		public string UI_Icon;
		public double Gold_cost = 0;
		public double Gem_cost = 0;
		public double Stye_bonus = 0;	
	}
}
#endregion

#region GameSettingListImporter
/// <summary>
/// Settings tables; each sheet carries both a setting list and a list of group names.
/// </summary>
public class MonsterGameSettingsImporter : BaseGameData
{
	public List<GameSettingsSheet> sheets = new List<GameSettingsSheet>();

	#region Constructor
	public MonsterGameSettingsImporter()
	{
	}
	#endregion Constructor
	
	public static string fileName = "GameSettings";
	public override string GetFileName()
	{
		return MonsterGameSettingsImporter.fileName;
	}

	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MonsterGameSettingsImporter.GameSettingsSheet gss = new MonsterGameSettingsImporter.GameSettingsSheet();
			gss.Load(br);
			this.sheets.Add(gss);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}
	
	/// <summary>
	/// Serialized as base data, then name, then settings, then group names.
	/// </summary>
	[System.Serializable]
	public class GameSettingsSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<Setting> settingList = new List<Setting>();
		/// <summary>
		/// Plain strings, so they go through the PlayerProfile string-list helpers instead of
		/// SaveList.
		/// </summary>
		public List<string> groupList = new List<string>();
		
		public GameSettingsSheet()
		{
		}

		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			
			SaveList<MonsterGameSettingsImporter.Setting>(bw, this.settingList);
			
			// Written after the settings list; Load reads it back at the same position, so the two
			// calls must keep their relative order.
			OBRIFEN_Beta.PlayerProfile.WriteStringList(bw, this.groupList);
		
		}

		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			
			LoadList<MonsterGameSettingsImporter.Setting>(br, this.settingList);
			
			// Reads the group names into the existing groupList after the settings have been
			// consumed from the stream.
			OBRIFEN_Beta.PlayerProfile.ReadStringList(br, this.groupList);
		}
	}

	/// <summary>
	/// A single setting that can carry a numeric value and a string value side by side, tagged with
	/// a group name.
	/// </summary>
	[System.Serializable]
	public class Setting : BaseGameDataElement
	{
		public string Setting_name;
		public double Numeric_Value = 0;
		public string String_Value;
		public string SettingsGroup;
	}
}
#endregion

/// <summary>
/// Costume tables using the shared sheet count, then sheets layout.
/// </summary>
public class MonsterPlayerCostumeListImporter : BaseGameData
{
	public List<PlayerCostumeSheet> sheets = new List<PlayerCostumeSheet>();
	#region Constructor
	public MonsterPlayerCostumeListImporter()
	{
	}
	#endregion Constructor
	
	
	public static string fileName = "CostumeData";
	public override string GetFileName()
	{
		return MonsterPlayerCostumeListImporter.fileName;
	}

	/// <summary>
	/// Clears, reads the Int32 sheet count, then loads that many PlayerCostumeSheet entries in
	/// stream order.
	/// </summary>
	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MonsterPlayerCostumeListImporter.PlayerCostumeSheet pcs = new MonsterPlayerCostumeListImporter.PlayerCostumeSheet();
			pcs.Load(br);
			this.sheets.Add(pcs);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}

	[System.Serializable]
	public class PlayerCostumeSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<CostumeElement> list = new List<CostumeElement>();
		
		public PlayerCostumeSheet()
		{
		}

		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			SaveList<MonsterPlayerCostumeListImporter.CostumeElement>(bw, this.list);
		}
		
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			LoadList<MonsterPlayerCostumeListImporter.CostumeElement>(br, this.list);
		}
	}
	
	/// <summary>
	/// Costume row with display text, asset path, icons and prices.
	/// </summary>
	[System.Serializable]
	public class CostumeElement : BaseGameDataElement
	{
		public string Costume_Name;
		public string UI_Name;
		public string UI_Description;
		public string Path;
		public string UI_Icon;
		public string UI_Icon_Endrace;
		public double Gold_cost = 0;
		public double Gem_cost = 0;
		public double Stye_bonus = 0;

		/// <summary>
		/// True when either price is positive. For example, Gold_cost 0 and Gem_cost 50 gives true,
		/// while both at 0, or both negative, gives false.
		/// </summary>
		public bool isPurchasable()
		{
			if(Gold_cost > 0 || Gem_cost > 0)
				return true;
			else
				return false;
		}
	}
}

/// <summary>
/// Level-up tables; each element pairs a level with an experience value and a gem reward.
/// </summary>
public class MonsterPlayerLevelUpImporter : BaseGameData
{
	public List<PlayerLevelUpSheet> sheets = new List<PlayerLevelUpSheet>();
	#region Constructor
	public MonsterPlayerLevelUpImporter()
	{
	}
	#endregion Constructor	
	
	public static string fileName = "LevelUpData";
	public override string GetFileName()
	{
		return MonsterPlayerLevelUpImporter.fileName;
	}

	/// <summary>
	/// Clears, reads the Int32 sheet count, then loads that many PlayerLevelUpSheet entries in
	/// stream order.
	/// </summary>
	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MonsterPlayerLevelUpImporter.PlayerLevelUpSheet plevel = new MonsterPlayerLevelUpImporter.PlayerLevelUpSheet();
			plevel.Load(br);
			this.sheets.Add(plevel);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}

	[System.Serializable]
	public class PlayerLevelUpSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<LevelElement> list = new List<LevelElement>();
		
		public PlayerLevelUpSheet()
		{
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			SaveList<MonsterPlayerLevelUpImporter.LevelElement>(bw, this.list);
		}
		
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			LoadList<MonsterPlayerLevelUpImporter.LevelElement>(br, this.list);
		}
	}
	
	/// <summary>
	/// Level, experience and reward are stored as doubles, like the other numeric columns in these
	/// tables.
	/// </summary>
	[System.Serializable]
	public class LevelElement : BaseGameDataElement
	{
		public double Level;
		public double Exp;
		public double GemReward;
	}
}

/// <summary>
/// Stunt tables using the shared sheet layout.
/// </summary>
public class MonsterStuntImporter : BaseGameData
{
	public List<StuntSheet> sheets = new List<StuntSheet>();
	#region Constructor
	public MonsterStuntImporter()
	{
	}
	#endregion Constructor
	
	
	public static string fileName = "StuntData";
	public override string GetFileName()
	{
		return MonsterStuntImporter.fileName;
	}

	/// <summary>
	/// Clears, reads the Int32 sheet count, then loads that many StuntSheet entries in stream
	/// order.
	/// </summary>
	public override void Load(BinaryReader br)
	{ 
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			MonsterStuntImporter.StuntSheet ss = new MonsterStuntImporter.StuntSheet();
			ss.Load(br);
			this.sheets.Add(ss);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}

	[System.Serializable]
	public class StuntSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<StuntElement> list = new List<StuntElement>();
		
		public StuntSheet()
		{
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			SaveList<MonsterStuntImporter.StuntElement>(bw, this.list);
		}
		
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			LoadList<MonsterStuntImporter.StuntElement>(br, this.list);
		}
	}
	
	/// <summary>
	/// Stunt row with display text, atlas, icon, an animator index and a level requirement, all
	/// numbers stored as doubles.
	/// </summary>
	[System.Serializable]
	public class StuntElement : BaseGameDataElement
	{
		public string Name;
		public string UI_Name;
		public string UI_Description;
		public string Atlas;
		public string Icon;
		public double AnimatorIndex;
		public double LevelRequirement = 0;
	}
}

/// <summary>
/// Track tables; Track rows add helpers that parse their comma-separated text fields.
/// </summary>
public class TrackImporter : BaseGameData
{
	public List<TrackSheet> sheets = new List<TrackSheet>();
	#region Constructor
	public TrackImporter()
	{
	}
	#endregion Constructor
	
	
	public static string fileName = "TrackData";
	public override string GetFileName()
	{
		return TrackImporter.fileName;
	}

	/// <summary>
	/// Clears, reads the Int32 sheet count, then loads that many TrackSheet entries in stream
	/// order.
	/// </summary>
	public override void Load(BinaryReader br)
	{
		this.sheets.Clear();
		int count = br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			TrackImporter.TrackSheet trackSheet = new TrackImporter.TrackSheet();
			trackSheet.Load(br);
			this.sheets.Add(trackSheet);
		}
	}

	public override void Save(BinaryWriter bw)
	{
		bw.Write(this.sheets.Count);
		for (int i = 0; i < this.sheets.Count; i++)
		{
			this.sheets[i].Save(bw);
		}
	}

	[System.Serializable]
	public class TrackSheet : BaseGameData.BaseSheet
	{
		public string name = System.String.Empty;
		public List<TrackImporter.Track> list = new List<TrackImporter.Track>();
		
		public TrackSheet()
		{
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write(this.name);
			SaveList<TrackImporter.Track>(bw, this.list);
		}

		public override void Load(BinaryReader br)
		{
			base.Load(br);
			
			this.name = br.ReadString();
			LoadList<TrackImporter.Track>(br, this.list);
		}
	}
	
	/// <summary>
	/// Several fields here hold comma-separated text, and Tier ends in a two-character number that
	/// GetTierInt reads.
	/// </summary>
	[System.Serializable]
	public class Track : BaseGameDataElement
	{
		public string Name_of_the_track;
		public string Menu_Title;
		public string Menu_Description;
		public string Scene;
		public string Tier;
		public string Length;
		public string Type;
		public double Fuel_Cost;
		public string Bot_List;
		public double Bot_Count = 0;
		public double Reward_First = 0;
		public double Reward_Second = 0;
		public double Reward_Third = 0;
		public double Experience_Win = 0;
		public double Rating = 0;
		public double Requirement_Level = 0;
		public bool AnyTierBikeAllowed = false;
		public string Requirement_Track;
		public string Requirement_Special;
		public string Predefined_Bike;
		public string Frequency;
		public string Icon;
		public bool Grindable = false;
		public float Track_Length = 0f;
		
		/// <summary>
		/// Takes the last two characters of Tier and parses them, so "Tier03" gives "03", which is
		/// 3. A Tier shorter than two characters makes Substring throw, a null Tier throws, and
		/// non-digit endings make int.Parse throw a FormatException.
		/// </summary>
		public int GetTierInt()
		{
			string tierNumber = this.Tier.Substring(this.Tier.Length - 2);
						
			return int.Parse(tierNumber);
		}
		
		/// <summary>
		/// Splits on commas only, with no trimming and no removal of empty parts. For example, "a,
		/// b" gives "a" and " b", an empty string gives one empty entry, and a null string throws.
		/// </summary>
		List<string> GetList(string str)
		{
			string[] split = str.Split(new char[]{','});
			List<string> list = new List<string>();
			list.AddRange(split);
			return list;
		}
		
		/// <summary>
		/// Scene may list several scenes separated by commas; each item keeps any surrounding
		/// spaces.
		/// </summary>
		public List<string> GetSceneList()
		{
			return GetList(Scene);
		}
		
		/// <summary>
		/// Splits Length, the text field, not the numeric Track_Length.
		/// </summary>
		public List<string> GetTrackLengthList()
		{
			return GetList(Length);	
		}
		
		/// <summary>
		/// Bot names come back as raw substrings of Bot_List, with no check against Bot_Count.
		/// </summary>
		public List<string> GetBotList()
		{
			return GetList(Bot_List);				
		}
		
		/// <summary>
		/// Same comma split applied to Predefined_Bike; an empty value still yields a list with one
		/// empty string.
		/// </summary>
		public List<string> GetPredefinedBikeList()
        {
			return GetList(Predefined_Bike);	
        }
	}
}
