/*
 * Holds per-bike upgrade data in a three-level tree and writes it to or reads it from a binary
 * stream: the root holds bikes, each bike holds part types, and each part type holds levels. Each
 * Save and Load calls the same method on its children, so the stream is one depth-first run of
 * counts, strings and floats. Nothing in the stream tags its fields, so Load must read exactly
 * what Save wrote, in the same order. A field added to one method has to be added to the other at
 * the same position.
 */
using Boomlagoon.JSON;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CalculatedBikeUpgradeMatrix : OBRIFEN.BaseGameData
{
	[System.Serializable]
	public class Level : OBRIFEN.BaseGameDataElement
	{
		public string name;
		public float priceGold;
		public float priceGem;
		public float tier;
		public float rating;
		public float deliveryTime;
		public float speed;
		public float acceleration;
		public float boostChargeRate;
		public float power;
		public float weight;
		public float grip;
		public float control;		

		/// <summary>
		/// Sets the price and stat fields to one value, such as zero before totals are built with
		/// Add; name and tier are left as they are.
		/// </summary>
		public void Reset(float def){
			priceGold = def;
			priceGem = def;
			rating = def;
			deliveryTime = def;
			speed = def;
			acceleration = def;
			grip = def;
			weight = def;
			boostChargeRate = def;
			power = def;
			weight = def;
			grip = def;
			control = def;
		}

		/// <summary>
		/// Adds another level's values into this one field by field, so repeated calls build a
		/// running total; for example, speed 2 plus speed 3 leaves 5. Name and tier are not summed.
		/// </summary>
		public void Add(Level l){
			priceGold += l.priceGold;
			priceGem += l.priceGem;
			rating += l.rating;
			deliveryTime += l.deliveryTime;
			speed += l.speed;
			acceleration += l.acceleration;
			boostChargeRate += l.boostChargeRate;
			power += l.power;
			weight += l.weight;
			grip += l.grip;
			control += l.control;
		}
		
	}
	
	[System.Serializable]
	public class PartType
	{
		public string name;
		public List<Level> partList = new List<Level>();

		/// <summary>
		/// Writes the name, then the level count, then each level through its own Save; Load below
		/// reads back the same sequence.
		/// </summary>
		public void Save(BinaryWriter bw)
		{
			bw.Write(name);
			bw.Write(partList.Count);
			for(int i = 0; i < partList.Count; i++)
			{
				partList[i].Save(bw);
			}
		}
		
		public void Load(BinaryReader br)
		{
			name = br.ReadString();
			// Clearing first makes a reload replace the levels instead of appending to them, and a
			// stored count of zero leaves the list empty.
			partList.Clear();
			int c = br.ReadInt32();
			for(int i = 0; i < c; i++)
			{
				Level level = new Level();
				level.Load(br);
				partList.Add(level);
			}
		}
		
	}

	[System.Serializable]
	public class Bike : OBRIFEN.BaseGameDataElement
	{
		public string name;

		public float baseSpeed;
		public float finalSpeed;
		
		public float baseAcceleration;
		public float finalAcceleration;
		
		public float baseBoost;
		public float finalBoost;
		
		public float basePower;
		public float finalPower;
		
		public float baseControl;
		public float finalControl;
		
		public float baseGrip;
		public float finalGrip;
		
		public float baseWeight;
		public float finalWeight;
		
		public List<PartType> partTypes = new List<PartType>();

		/// <summary>
		/// Writes the name, then base/final float pairs in the order speed, acceleration, boost,
		/// power, control, grip, weight, then the part types; Load reads them in exactly this
		/// order.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			bw.Write(name);
			
			bw.Write(baseSpeed);
			bw.Write(finalSpeed);
			
			bw.Write(baseAcceleration);
			bw.Write(finalAcceleration);
			
			bw.Write(baseBoost);
			bw.Write(finalBoost);
			
			bw.Write(basePower);
			bw.Write(finalPower);
			
			bw.Write(baseControl);
			bw.Write(finalControl);
			
			bw.Write(baseGrip);
			bw.Write(finalGrip);
			
			bw.Write(baseWeight);
			bw.Write(finalWeight);
			
			bw.Write(partTypes.Count);
			for(int i = 0; i < partTypes.Count; i++)
			{
				partTypes[i].Save(bw);
			}
		}
		public override void Load(BinaryReader br)
		{
			name = br.ReadString();
			
			baseSpeed = br.ReadSingle();
			finalSpeed = br.ReadSingle();
			
			baseAcceleration = br.ReadSingle();
			finalAcceleration = br.ReadSingle();
			
			baseBoost = br.ReadSingle();
			finalBoost = br.ReadSingle();
			
			basePower = br.ReadSingle();
			finalPower = br.ReadSingle();
			
			baseControl = br.ReadSingle();
			finalControl = br.ReadSingle();
			
			baseGrip = br.ReadSingle();
			finalGrip = br.ReadSingle();
			
			baseWeight = br.ReadSingle();
			finalWeight = br.ReadSingle();
			
			// Cleared before reading so a reused bike ends up with only the part types in the
			// stream.
			partTypes.Clear();
			int c = br.ReadInt32();
			for(int i = 0; i < c; i++)
			{
				PartType pt = new PartType();
				pt.Load(br);
				partTypes.Add(pt);
			}
		}		
	}
	public List<Bike> bikeList = new List<Bike>();		
	/// <summary>
	/// Returned by GetFileName as the name under which this data is stored.
	/// </summary>
	public static string fileName = "CalculatedBikeInfoData";
	public override string GetFileName (){
		return fileName;
	}

	public override void Save(BinaryWriter bw)
	{
		// The bike count goes first so Load knows how many bikes to read back.
		bw.Write(bikeList.Count);
		for(int i = 0; i < bikeList.Count; i++)
		{
			bikeList[i].Save(bw);
		}
	}
	
	public override void Load(BinaryReader br)
	{
		bikeList.Clear();
		int c = br.ReadInt32();
		for(int i = 0; i < c; i++)
		{
			Bike b = new Bike();
			b.Load(br);
			bikeList.Add(b);
		}
	}	
}
