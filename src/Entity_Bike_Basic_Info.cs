/*
 * Holds bike definition rows grouped into named sheets and moves them through a binary stream. The
 * root writes a sheet count and then each sheet. Each sheet writes its base data, then its name,
 * then its row list through the base class's SaveList and LoadList helpers. Load mirrors Save step
 * by step.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Entity_Bike_Basic_Info : OBRIFEN.BaseGameData
{
	[System.Serializable]
	public class BikeElement : OBRIFEN.BaseGameDataElement
	{
		public string Prefab_Name;
		public string Vehicle_Name;
		public double Price_Gold;
		public double Price_Gem;
		public double Upg_Cost_FCT;
		public string Vehicle_Model;
		public double Base_Speed;
		public double Max_Speed;
		public double Base_Acc;
		public double Max_Acc;
		public double Base_Boost;
		public double Max_Boost;
		public double Start_Rating;
		public double End_Rating;
		public double Tier;
		public double Delivery_Time;
		public string Bike_Name_UI;
		public string Bike_Description;
		public string Icon;
		public double Base_Power;
		public double Power_Factor;
		public double Base_Weight;
		public double Weight_Factor;
		public double Base_Grip;
		public double Grip_Factor;
		public double Base_Control;
		public double Control_Factor;
		public string Color_Name;
		public bool CustomDecals;

		/// <summary>
		/// True when either price is above zero, so 0 gold and 5 gems counts as purchasable, while
		/// both zero or negative does not.
		/// </summary>
		public bool isPurchasable(){
			if(Price_Gem> 0 || Price_Gold > 0){
				return true;	
			}
			return false;
		}

	}
	
	[System.Serializable]
	public class BikeSheet : OBRIFEN.BaseGameData.BaseSheet
	{
		public string name = string.Empty;
		public List<BikeElement> list = new List<BikeElement> ();
		/// <summary>
		/// base.Save runs first so its data sits ahead of the name in the stream, matching
		/// base.Load followed by ReadString in Load.
		/// </summary>
		public override void Save (BinaryWriter bw){
			base.Save (bw);
			bw.Write (name);
			OBRIFEN.BaseGameData.BaseSheet.SaveList <BikeElement> (bw, list);
		}
		public override void Load (BinaryReader br)
		{
			base.Load (br);
			name = br.ReadString ();
			OBRIFEN.BaseGameData.BaseSheet.LoadList <BikeElement> (br, list);
		}
	}
	public List<BikeSheet> sheets = new List<BikeSheet> ();
	public static string fileName = "BikeInfoData";
	public override string GetFileName (){
		return fileName;
	}
	public override void Load (BinaryReader br){
		// Cleared first so loading into an existing object replaces its sheets rather than adding
		// to them.
		sheets.Clear ();
		int c = br.ReadInt32 ();
		for (int i = 0; i < c; i++) {
			var s = new BikeSheet ();
			s.Load (br);
			sheets.Add (s);
		}
	}
	public override void Save (BinaryWriter bw){
		bw.Write (sheets.Count);
		for (int i = 0; i < sheets.Count; i++) {
			sheets [i].Save (bw);
		}
	}
}
