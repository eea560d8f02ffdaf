/*
 * Holds bike-generation tuning tables and writes them to, or reads them from, a binary stream.
 * Each table row is a nested element type whose fields pair a cell index with a value. The
 * top-level Save writes two counts, three element lists and one set of maximum stats, and Load
 * reads them back in that same order. Any change to one side must be mirrored in the other, or
 * every later read goes out of step.
 */
using UnityEngine;
using System.Collections.Generic;
using OBRIFEN;
using System.IO;

[System.Serializable]
public class GenerateBikeSettings : BaseGameData
{
	public static string fileName = "GenerateBikeData";
	/// <summary>
	/// Returns the shared static name, so changing fileName affects every instance.
	/// </summary>
	public override string GetFileName()
	{
		return fileName;
	}
	
	/// <summary>
	/// Pairs a value with the cell index fixed at construction; the typed subclasses below only
	/// pass that index through.
	/// </summary>
	[System.Serializable]
	public class ExcelDataInfo<T>
	{
		public ExcelDataInfo(int c)
		{
			this.cell = c;
		}
		public int cell;
		public T value;
	} 
	
	[System.Serializable]
	public class ExcelDataInfoInt : ExcelDataInfo<int>
	{
		public ExcelDataInfoInt( int c ) : base(c){}
	}
	
	[System.Serializable]
	public class ExcelDataInfoDouble : ExcelDataInfo<double>
	{
		public ExcelDataInfoDouble( int c ) : base(c){}
	}
	
	[System.Serializable]
	public class ExcelDataInfoString : ExcelDataInfo<string>
	{
		public ExcelDataInfoString( int c ) : base(c){}
	}
	
	/// <summary>
	/// Written and read as 4-byte Int32 values ahead of the lists.
	/// </summary>
	public int upgradeCount;
	public int partCount;
	
	[System.Serializable]
	public class VehiclePartBase : BaseGameDataElement
	{
		/// <summary>
		/// Writes the name as a length-prefixed string followed by eight 8-byte doubles, so a part
		/// named "Engine" takes 1 + 6 + 64 = 71 bytes.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			bw.Write(name.value);
			bw.Write(accelerationWeight.value);
			bw.Write(topSpeedWeight.value);
			bw.Write(boostWeight.value);
			bw.Write(baseUpgradeCost.value);
			bw.Write(powerWeight.value);
			bw.Write(weightWeight.value);
			bw.Write(gripWeight.value);
			bw.Write(controlWeight.value);
		}
		
		/// <summary>
		/// Must read in exactly the order Save writes; swapping two lines here would silently
		/// assign each weight to the wrong field rather than fail.
		/// </summary>
		public override void Load(BinaryReader br)
		{
			name.value = br.ReadString();
			accelerationWeight.value = br.ReadDouble();
			topSpeedWeight.value = br.ReadDouble();
			boostWeight.value = br.ReadDouble();
			baseUpgradeCost.value = br.ReadDouble();
			powerWeight.value = br.ReadDouble();
			weightWeight.value = br.ReadDouble();
			gripWeight.value = br.ReadDouble();
			controlWeight.value = br.ReadDouble();
		}
		
		public static string tableName = "Part Weight Factors and cost";
		/// <summary>
		/// Cell indices run 0 to 8 in the same order as the fields are serialized.
		/// </summary>
		public GenerateBikeSettings.ExcelDataInfoString name = new ExcelDataInfoString(0);
		public GenerateBikeSettings.ExcelDataInfoDouble accelerationWeight = new ExcelDataInfoDouble(1);
		public GenerateBikeSettings.ExcelDataInfoDouble topSpeedWeight = new ExcelDataInfoDouble(2);
		public GenerateBikeSettings.ExcelDataInfoDouble boostWeight = new ExcelDataInfoDouble(3);
		public GenerateBikeSettings.ExcelDataInfoDouble baseUpgradeCost = new ExcelDataInfoDouble(4);
		public GenerateBikeSettings.ExcelDataInfoDouble powerWeight = new ExcelDataInfoDouble(5);
		public GenerateBikeSettings.ExcelDataInfoDouble weightWeight = new ExcelDataInfoDouble(6);
		public GenerateBikeSettings.ExcelDataInfoDouble gripWeight = new ExcelDataInfoDouble(7);
		public GenerateBikeSettings.ExcelDataInfoDouble controlWeight = new ExcelDataInfoDouble(8);
	}
	
	/// <summary>
	/// Save and Load pass these lists to the base sheet list helpers in the order level stats,
	/// parts, delivery times, which differs from the order they are declared here.
	/// </summary>
	public List<GenerateBikeSettings.UpgradeLevelStats> upgradeLevelStatsList = new List<GenerateBikeSettings.UpgradeLevelStats>();
	public List<GenerateBikeSettings.VehiclePartBase> vehiclePartBaseList = new List<GenerateBikeSettings.VehiclePartBase>();
	public List<GenerateBikeSettings.UpgradeDeliveryTimes> upgradeDeliveryTimesList = new List<GenerateBikeSettings.UpgradeDeliveryTimes>();
	[System.Serializable]
	public class UpgradeDeliveryTimes : BaseGameDataElement
	{
		/// <summary>
		/// Three doubles, 24 bytes per row.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			bw.Write(tier1DeliveryTime.value);
			bw.Write(tier2DeliveryTime.value);
			bw.Write(tier3DeliveryTime.value);
		}
		
		public override void Load(BinaryReader br)
		{
			tier1DeliveryTime.value = br.ReadDouble();
			tier2DeliveryTime.value = br.ReadDouble();
			tier3DeliveryTime.value = br.ReadDouble();
		}
		
		public static string tableName = "Upgrade Delivery Times";
		/// <summary>
		/// Indices start at 1 here, not 0.
		/// </summary>
		public GenerateBikeSettings.ExcelDataInfoDouble tier1DeliveryTime = new ExcelDataInfoDouble(1);
		public GenerateBikeSettings.ExcelDataInfoDouble tier2DeliveryTime = new ExcelDataInfoDouble(2);
		public GenerateBikeSettings.ExcelDataInfoDouble tier3DeliveryTime = new ExcelDataInfoDouble(3);
	}
	
	[System.Serializable]
	public class UpgradeLevelStats : BaseGameDataElement
	{
		/// <summary>
		/// Four doubles, 32 bytes per row; Load reads them back in the same order.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			bw.Write(valueWeight.value);
			bw.Write(tier1Weight.value);
			bw.Write(tier2Weight.value);
			bw.Write(tier3Weight.value);
		}
		
		public override void Load(BinaryReader br)
		{
			valueWeight.value = br.ReadDouble();
			tier1Weight.value = br.ReadDouble();
			tier2Weight.value = br.ReadDouble();
			tier3Weight.value = br.ReadDouble();
		}
		
		public static string tableName = "Upg Percentage per Level and tiers";
		public GenerateBikeSettings.ExcelDataInfoDouble valueWeight = new ExcelDataInfoDouble(1);
		public GenerateBikeSettings.ExcelDataInfoDouble tier1Weight = new ExcelDataInfoDouble(2);
		public GenerateBikeSettings.ExcelDataInfoDouble tier2Weight = new ExcelDataInfoDouble(3);
		public GenerateBikeSettings.ExcelDataInfoDouble tier3Weight = new ExcelDataInfoDouble(4);
	}
	
	[System.Serializable]
	public class MaxStatValues : BaseGameDataElement
	{
		public override void Save(BinaryWriter bw)
		{
			bw.Write(maxPower.value);
			bw.Write(maxWeight.value);
			bw.Write(maxGrip.value);
			bw.Write(maxControl.value);
			bw.Write(maxBoost.value);
		}
		
		public override void Load(BinaryReader br)
		{
			maxPower.value = br.ReadDouble();
			maxWeight.value = br.ReadDouble();
			maxGrip.value = br.ReadDouble();
			maxControl.value = br.ReadDouble();
			maxBoost.value = br.ReadDouble();
		}
		
		/// <summary>
		/// This table is identified by a fixed row number rather than a table name, unlike the list
		/// element types.
		/// </summary>
		public static int tableRow = 28;
		public GenerateBikeSettings.ExcelDataInfoDouble maxPower = new ExcelDataInfoDouble(0);
		public GenerateBikeSettings.ExcelDataInfoDouble maxWeight  = new ExcelDataInfoDouble(1);
		public GenerateBikeSettings.ExcelDataInfoDouble maxGrip  = new ExcelDataInfoDouble(2);
		public GenerateBikeSettings.ExcelDataInfoDouble maxControl  = new ExcelDataInfoDouble(3);
		public GenerateBikeSettings.ExcelDataInfoDouble maxBoost  = new ExcelDataInfoDouble(4);
	}
	
	/// <summary>
	/// Initialized so Save can write the record even when nothing has been loaded.
	/// </summary>
	public GenerateBikeSettings.MaxStatValues maxStatValues = new MaxStatValues();
	/// <summary>
	/// Counts go first, then the level-stats, part and delivery-time lists, then the 40-byte
	/// maximum stats record; Load depends on exactly this sequence.
	/// </summary>
	public override void Save(BinaryWriter bw)
	{
		bw.Write(upgradeCount);
		bw.Write(partCount);
		OBRIFEN.BaseGameData.BaseSheet.SaveList<UpgradeLevelStats>(bw, upgradeLevelStatsList);
		OBRIFEN.BaseGameData.BaseSheet.SaveList<VehiclePartBase>(bw, vehiclePartBaseList);
		OBRIFEN.BaseGameData.BaseSheet.SaveList<UpgradeDeliveryTimes>(bw, upgradeDeliveryTimesList);
		maxStatValues.Save(bw);
	}
	
	public override void Load(BinaryReader br)
	{
		upgradeCount = br.ReadInt32();
		partCount = br.ReadInt32();
		OBRIFEN.BaseGameData.BaseSheet.LoadList<UpgradeLevelStats>(br, upgradeLevelStatsList);
		OBRIFEN.BaseGameData.BaseSheet.LoadList<VehiclePartBase>(br, vehiclePartBaseList);
		OBRIFEN.BaseGameData.BaseSheet.LoadList<UpgradeDeliveryTimes>(br, upgradeDeliveryTimesList);
		// Loading into a fresh object and assigning it afterwards leaves the current maxStatValues
		// untouched if the stream ends or a read throws partway.
		MaxStatValues tmp = new MaxStatValues();
		tmp.Load(br);
		maxStatValues = tmp;
	}
}
