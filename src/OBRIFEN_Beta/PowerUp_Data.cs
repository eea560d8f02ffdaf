/*
 * Holds the earlier delivery format, read from a binary stream, which `ApplyOldProfile` converts
 * into the current JSON-based types. Each record is a type tag followed by its payload. The base
 * class reads the two time fields and each subclass then reads its own strings and level, so the
 * read order must match the written layout.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;


namespace OBRIFEN_Beta
{
	public class DeliveryData
	{
		// List of all deliveries in progress
		public List<OBRIFEN_Beta.DeliveryBase> deliveryList = new List<OBRIFEN_Beta.DeliveryBase>();
		
		
		
		/// <summary>
		/// Reads a count and then that many tagged records, appending to any entries already in the
		/// list.
		/// </summary>
		public void Load(BinaryReader br)
		{
			int count = br.ReadInt32();
			
			for (int i = 0; i < count; i ++)
			{
				// The tag is read before the object is built, so the right subclass's `Load`
				// consumes the payload.
				DeliveryBase.eType t = (DeliveryBase.eType)br.ReadInt32();
				
				if (t == DeliveryBase.eType.tUpgradePart)
				{
					OBRIFEN_Beta.UpgradePartDelivery udelivery = new OBRIFEN_Beta.UpgradePartDelivery();
					udelivery.Load (br);
					deliveryList.Add(udelivery);
				}
				else if (t == DeliveryBase.eType.tVehicle)
				{
					OBRIFEN_Beta.VehicleDelivery udelivery = new OBRIFEN_Beta.VehicleDelivery();
					udelivery.Load (br);
					deliveryList.Add(udelivery);
				}
				else Debug.LogError("Error Loading Delivery Data! data type is uninitialized");

			}
		}
		
		
		
		
	}
	
	
	public class DeliveryBase
	{
		public enum eType
		{
			tUninitialized = 0,
			tVehicle,	// = 1
			tUpgradePart
		}
		
		public eType type;
		// Stores the time at which the delivery was ordered
		public long orderTime;		
		public long timeToDeliver;
		
		
		public DeliveryBase()
		{
			type = eType.tUninitialized;
			orderTime = 0;
			timeToDeliver = 0;
		}
		
		/// <summary>
		/// Sets times the same way as the current `InitTTD`, seconds × 10^7 ticks. `type` stays at
		/// its default, `tUninitialized`, unless a subclass constructor sets it.
		/// </summary>
		public DeliveryBase(int ttd)
		{
			orderTime = System.DateTime.Now.Ticks;
			
			long ticks = (long)ttd;
			ticks *= 1000; 		// convert seconds to ms
			ticks *= 10000; 	// convert ms to ticks
			timeToDeliver = ticks; 
		}
		
		public virtual void Load(BinaryReader br)
		{
			orderTime = br.ReadInt64();
			timeToDeliver = br.ReadInt64();
		}				
		
	}
	
	public class VehicleDelivery : DeliveryBase
	{
		public string vehicle = string.Empty;
		
		//Default
		public VehicleDelivery() : base()
		{
			type = eType.tVehicle;
		}
		
		//Runtime
		public VehicleDelivery(string v, int ttd) : base(ttd)
		{			
			type = eType.tVehicle;			
			vehicle = v;
		}
		
		//Migration
		public override void Load(BinaryReader br)
		{
			// The base time fields come first in the stream, then the vehicle string.
			base.Load (br);
			vehicle = br.ReadString();
		}
	}
	
	public class UpgradePartDelivery : DeliveryBase
	{
		public string vehicle;
		public string parttype;
		public int level;
		
		
		//Default
		public UpgradePartDelivery() : base()
		{
			type = eType.tUpgradePart;
		}
		
		//Runtime
		public UpgradePartDelivery(string v, string pt, int l, int ttd) : base(ttd)
		{			
			type = eType.tUpgradePart;			
			vehicle = v;
			parttype = pt;
			level = l;
		}
		
		//Migration
		public override void Load(BinaryReader br)
		{
			// Layout after the base fields: vehicle, part type, level.
			base.Load (br);
			vehicle = br.ReadString();
			parttype = br.ReadString();
			level = br.ReadInt32();
		}
	}
}
